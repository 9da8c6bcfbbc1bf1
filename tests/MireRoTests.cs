/*
 * Runs CardPrinterSdk end to end through the bridge against the printer libraries named by model
 * and port. It checks job results, card positions and the files each released card leaves under
 * printed-cards. Open initializes a printer and rezeroes it, and Card draws a model-sized card
 * split into two colours. Released finds the newest file written for a library, and Pixel reads
 * one colour back from a PPM. Because the connection is shared, a later Open changes what earlier
 * SDK objects talk to.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using MireRo;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The SDK as a caller runs it: CardPrinterSdk, the bridge and the printer stand-ins (stubs/native).
    /// The SDK keeps its connection in static fields, so these tests run one at a time.
    /// </summary>
    [Collection("Printer")]
    public sealed class MireRoTests
    {
        // Each file read from printed-cards/ is written by this run.
        static MireRoTests() => Directory.CreateDirectory("printed-cards").Delete(true);

        [Fact]
        public void RefreshListsEachPrinterOnceAndInitializeWorksAfterIt()
        {
            // Refreshing three times must still list each printer once, so the list is rebuilt
            // rather than appended to. The ref overload also fills a log, where K30LAN counts one
            // LAN K30.
            CardPrinterSdk sdk = new CardPrinterSdk();
            PrintersListLog log = new PrintersListLog();
            sdk.M_RefreshPrinterList();
            sdk.M_RefreshPrinterList();
            sdk.M_RefreshPrinterList(ref log);
            // The expected order is USB before LAN, and K60 before K30 within each port; each row
            // reads connection, address and model.
            Assert.Equal(new[] { "USB K60U1 K60", "USB K30U1 K30", "LAN 127.0.0.1 K60", "LAN 127.0.0.1 K30" },
                Enumerable.Range(0, sdk.Printers).Select(i => sdk.ConnectionAddressModel[i, 0] + " " + sdk.ConnectionAddressModel[i, 1] + " " + sdk.ConnectionAddressModel[i, 2]));
            Assert.Equal(1, log.K30LAN);
            // Initialization still works after the refreshes. Its int result is compared with the
            // Ready status cast to int.
            Assert.Equal((int)CommonCardPrinterData_PrinterStatus.Ready, sdk.X_Initialize(CommonCardPrinterData_PrinterModel.K60, CommonCardPrinterData_PrinterConnection.USB, "K60U1"));
            Assert.Equal(CommonCardPrinterData_PrinterStatus.Ready, sdk.M_Status());
        }

        [Fact]
        public void CallsBeforeInitializeAnswerNotInitialized()
        {
            CardPrinterSdk sdk = new CardPrinterSdk();
            MagData magData = new MagData();
            // A fresh SDK without X_Initialize refuses each family of call with its own code: a
            // status, a job result, and a smart card error for M_SCardOpen.
            Assert.Equal(CommonCardPrinterData_PrinterStatus.PrinterNotInitialized, sdk.M_Status());
            Assert.Equal(CommonCardPrinterData_JobResult.PrinterNotInitialized, sdk.M_WriteMG(ref magData));
            Assert.Equal(CommonCardPrinterData_JobResult.PrinterNotInitialized, sdk.S_ExitDisplay());
            Assert.Equal((long)CommonCardPrinterData_SCARD_ERROR.SCARD_E_NO_LISTENER, sdk.M_SCardOpen());
        }

        [Fact]
        public void FinishReleasesTheLibraryAndLaterCallsAnswerAnError()
        {
            CardPrinterSdk sdk = Open(CommonCardPrinterData_PrinterModel.K30, CommonCardPrinterData_PrinterConnection.USB);
            // Initializing again the printer that Open already set up answers DLLNotLoaded rather
            // than Ready. After M_Finish releases the library, the status is Error and jobs answer
            // CannnotSendJob, until a new X_Initialize makes it Ready again.
            Assert.Equal((int)CommonCardPrinterData_PrinterStatus.DLLNotLoaded, sdk.X_Initialize(CommonCardPrinterData_PrinterModel.K30, CommonCardPrinterData_PrinterConnection.USB, "K30U1"));
            Assert.Equal(CommonCardPrinterData_JobResult.SendJobReady, sdk.M_Finish());
            Assert.Equal(CommonCardPrinterData_PrinterStatus.Error, sdk.M_Status());
            Assert.Equal(CommonCardPrinterData_JobResult.CannnotSendJob, sdk.M_Rezero(CommonCardPrinterData_RezeroAction.RestoreFromPowerSave));
            Assert.Equal((int)CommonCardPrinterData_PrinterStatus.Ready, sdk.X_Initialize(CommonCardPrinterData_PrinterModel.K30, CommonCardPrinterData_PrinterConnection.USB, "K30U1"));
            Assert.Equal(CommonCardPrinterData_PrinterStatus.Ready, sdk.M_Status());
        }

        [Theory]
        [InlineData(CommonCardPrinterData_PrinterConnection.USB, "K30U2")]
        [InlineData(CommonCardPrinterData_PrinterConnection.LAN, "127.0.0.2")]
        public void CallsReachOnlyThePrinterAtTheAddress(CommonCardPrinterData_PrinterConnection port, string address)
        {
            CardPrinterSdk sdk = new CardPrinterSdk();
            // No USB printer has that address, so nothing is initialized; a LAN call goes to the address.
            Int32 result = sdk.X_Initialize(CommonCardPrinterData_PrinterModel.K30, port, address);
            // On USB the failure is the result of X_Initialize itself; on LAN it shows only when
            // M_Status asks the printer. Either way no job is accepted afterwards.
            Assert.Equal(CommonCardPrinterData_PrinterStatus.CommunicationError, port == CommonCardPrinterData_PrinterConnection.USB ? (CommonCardPrinterData_PrinterStatus)result : sdk.M_Status());
            Assert.NotEqual(CommonCardPrinterData_JobResult.SendJobReady, sdk.M_Rezero(CommonCardPrinterData_RezeroAction.MechanicalInitialization));
        }

        [Fact]
        public void ConnectionOfAnotherInitializeRoutesToCallsOfTheOtherPort()
        {
            // The connection is static: after the LAN initialize the USB object takes the LAN paths,
            // which its bridge answers with WrongParameters.
            CardPrinterSdk usb = Open(CommonCardPrinterData_PrinterModel.K30, CommonCardPrinterData_PrinterConnection.USB);
            Open(CommonCardPrinterData_PrinterModel.K30, CommonCardPrinterData_PrinterConnection.LAN);
            Assert.Equal(CommonCardPrinterData_JobResult.WrongParameters, usb.M_Rezero(CommonCardPrinterData_RezeroAction.MechanicalInitialization));
            Assert.Equal((long)CommonCardPrinterData_JobResult.WrongParameters, usb.M_SCardOpen());
        }

        [Theory]
        [InlineData(CommonCardPrinterData_PrinterModel.K30, CommonCardPrinterData_PrinterConnection.USB)]
        [InlineData(CommonCardPrinterData_PrinterModel.K60, CommonCardPrinterData_PrinterConnection.LAN)]
        public void LoadMoveAndRezeroChangeTheCardPosition(CommonCardPrinterData_PrinterModel model, CommonCardPrinterData_PrinterConnection port)
        {
            CardPrinterSdk sdk = Open(model, port);
            // Position -1 means no card in the path, which is what the rezero in Open leaves.
            Int32 position = 0;
            Assert.Equal(CommonCardPrinterData_JobResult.SendJobReady, sdk.M_ReadPosition(ref position));
            Assert.Equal(-1, position);
            // Moving with no card answers NoCard.
            Assert.Equal(CommonCardPrinterData_JobResult.NoCard, sdk.M_Move(CommonCardPrinterData_CardPosition.MgEncoder, CommonCardPrinterData_CardFlip.NO, CommonCardPrinterData_FilmInit.Adjusted, CommonCardPrinterData_ImmediateFlag.AfterFinish));
            Assert.Equal(CommonCardPrinterData_JobResult.SendJobReady, sdk.M_Load(CommonCardPrinterData_CardPosition.RetransferPosition, CommonCardPrinterData_CardFlip.NO, CommonCardPrinterData_FilmInit.Adjusted, CommonCardPrinterData_ImmediateFlag.AfterFinish));
            // A second load while a card is already in the path answers CommandSequenceError.
            Assert.Equal(CommonCardPrinterData_JobResult.CommandSequenceError, sdk.M_Load(CommonCardPrinterData_CardPosition.RetransferPosition, CommonCardPrinterData_CardFlip.NO, CommonCardPrinterData_FilmInit.Adjusted, CommonCardPrinterData_ImmediateFlag.AfterFinish));
            Assert.Equal(CommonCardPrinterData_JobResult.SendJobReady, sdk.M_Move(CommonCardPrinterData_CardPosition.MgEncoder, CommonCardPrinterData_CardFlip.NO, CommonCardPrinterData_FilmInit.Adjusted, CommonCardPrinterData_ImmediateFlag.AfterFinish));
            sdk.M_ReadPosition(ref position);
            // ReadPosition returns the position's enum value, so after the move it equals
            // (Int32)MgEncoder.
            Assert.Equal((Int32)CommonCardPrinterData_CardPosition.MgEncoder, position);
            // A rezero action outside the enum, 7 here, is refused. Mechanical initialization then
            // clears the card, and the position goes back to -1.
            Assert.Equal(CommonCardPrinterData_JobResult.WrongParameters, sdk.M_Rezero((CommonCardPrinterData_RezeroAction)7));
            Assert.Equal(CommonCardPrinterData_JobResult.SendJobReady, sdk.M_Rezero(CommonCardPrinterData_RezeroAction.MechanicalInitialization));
            sdk.M_ReadPosition(ref position);
            Assert.Equal(-1, position);
        }

        [Theory]
        [InlineData(CommonCardPrinterData_PrinterModel.K30, CommonCardPrinterData_PrinterConnection.USB)]
        [InlineData(CommonCardPrinterData_PrinterModel.K60, CommonCardPrinterData_PrinterConnection.LAN)]
        public void ImageOutAndLutOutCheckTheirData(CommonCardPrinterData_PrinterModel model, CommonCardPrinterData_PrinterConnection port)
        {
            CardPrinterSdk sdk = Open(model, port);
            // One plane holds a byte per pixel: 2072 × 1328 = 2751616 for K60 and 1036 × 664 =
            // 687904 for K30, the same lengths the bridge sends for imageOut.
            Int32 plane = model == CommonCardPrinterData_PrinterModel.K60 ? 2072 * 1328 : 1036 * 664;
            byte[] identity = Enumerable.Range(0, 256).Select(i => (byte)i).ToArray();
            // A plane one byte short, an undefined colour, a 257-entry LUT and an undefined LUT
            // colour are each refused. Only a full plane and a 256-entry table of a defined colour
            // are sent.
            Assert.Equal(CommonCardPrinterData_JobResult.WrongParameters, sdk.M_ImageOut(new byte[plane - 1], CommonCardPrinterData_ImageColor.Y, CommonCardPrinterData_ImageBuffer.FirstBuffer));
            Assert.Equal(CommonCardPrinterData_JobResult.WrongParameters, sdk.M_ImageOut(new byte[plane], CommonCardPrinterData_ImageColor.Undefine, CommonCardPrinterData_ImageBuffer.FirstBuffer));
            Assert.Equal(CommonCardPrinterData_JobResult.SendJobReady, sdk.M_ImageOut(new byte[plane], CommonCardPrinterData_ImageColor.Y, CommonCardPrinterData_ImageBuffer.SecondBuffer));
            Assert.Equal(CommonCardPrinterData_JobResult.WrongParameters, sdk.M_LutOut(new byte[257], CommonCardPrinterData_LUTColor.Y, 257));
            Assert.Equal(CommonCardPrinterData_JobResult.WrongParameters, sdk.M_LutOut(identity, CommonCardPrinterData_LUTColor.Undefine, 256));
            Assert.Equal(CommonCardPrinterData_JobResult.SendJobReady, sdk.M_LutOut(identity, CommonCardPrinterData_LUTColor.Y, 256));
        }

        [Theory]
        [InlineData(CommonCardPrinterData_PrinterConnection.USB)]
        [InlineData(CommonCardPrinterData_PrinterConnection.LAN)]
        public void PrintOnFilmThenOnCardReleasesThePrintedCard(CommonCardPrinterData_PrinterConnection port)
        {
            CardPrinterSdk sdk = Open(CommonCardPrinterData_PrinterModel.K30, port);
            // Printing on the card needs a loaded card, hence NoCard before the load, and an image
            // on the film.
            Assert.Equal(CommonCardPrinterData_JobResult.NoCard, sdk.M_PrintOnCard(CommonCardPrinterData_CardDestination.CardRelease, CommonCardPrinterData_CardFlip.NO, CommonCardPrinterData_ImmediateFlag.AfterFinish));
            sdk.M_Load(CommonCardPrinterData_CardPosition.RetransferPosition, CommonCardPrinterData_CardFlip.NO, CommonCardPrinterData_FilmInit.Adjusted, CommonCardPrinterData_ImmediateFlag.AfterFinish);
            // Nothing on the film yet.
            Assert.Equal(CommonCardPrinterData_JobResult.CommandSequenceError, sdk.M_PrintOnCard(CommonCardPrinterData_CardDestination.CardRelease, CommonCardPrinterData_CardFlip.NO, CommonCardPrinterData_ImmediateFlag.AfterFinish));
            // C is 255 everywhere and M and Y are 0, so the released front reads red 0, green 255,
            // blue 255 at (10, 10). Each colour component is 255 minus its plane, as the expected
            // values here and in ImageHelpersConvertAndCheckImages show.
            sdk.M_ImageOut(Enumerable.Repeat((byte)255, 1036 * 664).ToArray(), CommonCardPrinterData_ImageColor.C, CommonCardPrinterData_ImageBuffer.FirstBuffer);
            sdk.M_ImageOut(new byte[1036 * 664], CommonCardPrinterData_ImageColor.M, CommonCardPrinterData_ImageBuffer.FirstBuffer);
            sdk.M_ImageOut(new byte[1036 * 664], CommonCardPrinterData_ImageColor.Y, CommonCardPrinterData_ImageBuffer.FirstBuffer);
            // The film job takes all three planes of the first buffer. PrintOnCard then transfers
            // the image to the card and releases it, which writes the front file.
            Assert.Equal(CommonCardPrinterData_JobResult.SendJobReady, sdk.M_PrintOnFilm(CommonCardPrinterData_PrintColor.YMC, CommonCardPrinterData_ImageBuffer.FirstBuffer, CommonCardPrinterData_ImmediateFlag.AfterFinish));
            Assert.Equal(CommonCardPrinterData_JobResult.SendJobReady, sdk.M_PrintOnCard(CommonCardPrinterData_CardDestination.CardRelease, CommonCardPrinterData_CardFlip.NO, CommonCardPrinterData_ImmediateFlag.AfterFinish));
            Assert.Equal(Color.FromArgb(0, 255, 255), Pixel(Released("K30_" + port, "front.ppm"), 10, 10));
        }

        [Theory]
        [InlineData(CommonCardPrinterData_PrinterConnection.USB)]
        [InlineData(CommonCardPrinterData_PrinterConnection.LAN)]
        public void SecurityEraseLeavesNothingToPrint(CommonCardPrinterData_PrinterConnection port)
        {
            CardPrinterSdk sdk = Open(CommonCardPrinterData_PrinterModel.K30, port);
            YMCK_Data data = new YMCK_Data();
            // C_GetYMCKfromBitmap splits the card into Y, M and C planes, which go to the first
            // buffer before the erase.
            sdk.C_GetYMCKfromBitmap(Card(CommonCardPrinterData_PrinterModel.K30, Color.Red, Color.White), ref data);
            sdk.M_ImageOut(data.Y, CommonCardPrinterData_ImageColor.Y, CommonCardPrinterData_ImageBuffer.FirstBuffer);
            sdk.M_ImageOut(data.M, CommonCardPrinterData_ImageColor.M, CommonCardPrinterData_ImageBuffer.FirstBuffer);
            sdk.M_ImageOut(data.C, CommonCardPrinterData_ImageColor.C, CommonCardPrinterData_ImageBuffer.FirstBuffer);
            Assert.Equal(CommonCardPrinterData_JobResult.SendJobReady, sdk.M_SecurityErase(CommonCardPrinterData_PrintColor.YMC, CommonCardPrinterData_ImageBuffer.FirstBuffer, CommonCardPrinterData_ImmediateFlag.AfterFinish));
            // After the erase the first buffer holds nothing to print, so a film job on it answers
            // CommandSequenceError, just as with no image.
            Assert.Equal(CommonCardPrinterData_JobResult.CommandSequenceError, sdk.M_PrintOnFilm(CommonCardPrinterData_PrintColor.YMC, CommonCardPrinterData_ImageBuffer.FirstBuffer, CommonCardPrinterData_ImmediateFlag.AfterFinish));
        }

        [Theory]
        [InlineData(CommonCardPrinterData_PrinterModel.K30, CommonCardPrinterData_PrinterConnection.USB)]
        [InlineData(CommonCardPrinterData_PrinterModel.K60, CommonCardPrinterData_PrinterConnection.USB)]
        [InlineData(CommonCardPrinterData_PrinterModel.K30, CommonCardPrinterData_PrinterConnection.LAN)]
        [InlineData(CommonCardPrinterData_PrinterModel.K60, CommonCardPrinterData_PrinterConnection.LAN)]
        public void PrintOnesidePrintsTheImage(CommonCardPrinterData_PrinterModel model, CommonCardPrinterData_PrinterConnection port)
        {
            CardPrinterSdk sdk = Open(model, port);
            // The left half is red and the right half white, so (5, 5) must be red and the pixel 5
            // in from the bottom-right corner white, whichever model's size is used.
            Bitmap image = Card(model, Color.Red, Color.White);
            Assert.Equal(CommonCardPrinterData_JobResult.SendJobReady, sdk.S_PrintOneside(image));
            string front = Released(model + "_" + port, "front.ppm");
            Assert.Equal(Color.FromArgb(255, 0, 0), Pixel(front, 5, 5));
            Assert.Equal(Color.FromArgb(255, 255, 255), Pixel(front, image.Width - 5, image.Height - 5));
        }

        [Fact]
        public void PrintBothsidePrintsFrontAndBack()
        {
            CardPrinterSdk sdk = Open(CommonCardPrinterData_PrinterModel.K30, CommonCardPrinterData_PrinterConnection.USB);
            // A null back image is refused outright with WrongParameters.
            Assert.Equal(CommonCardPrinterData_JobResult.WrongParameters, sdk.S_PrintBothside(Card(CommonCardPrinterData_PrinterModel.K30, Color.Red, Color.White), null));
            // The back is all blue, so the back file reads blue at (5, 5) while the front keeps
            // its red half.
            Assert.Equal(CommonCardPrinterData_JobResult.SendJobReady, sdk.S_PrintBothside(Card(CommonCardPrinterData_PrinterModel.K30, Color.Red, Color.White), Card(CommonCardPrinterData_PrinterModel.K30, Color.Blue, Color.Blue)));
            Assert.Equal(Color.FromArgb(255, 0, 0), Pixel(Released("K30_USB", "front.ppm"), 5, 5));
            Assert.Equal(Color.FromArgb(0, 0, 255), Pixel(Released("K30_USB", "back.ppm"), 5, 5));
        }

        [Theory]
        [InlineData(CommonCardPrinterData_PrinterModel.K30, CommonCardPrinterData_PrinterConnection.USB)]
        [InlineData(CommonCardPrinterData_PrinterModel.K60, CommonCardPrinterData_PrinterConnection.LAN)]
        public void PrintWithMagOnesideRecordsTheTracks(CommonCardPrinterData_PrinterModel model, CommonCardPrinterData_PrinterConnection port)
        {
            CardPrinterSdk sdk = Open(model, port);
            // Only tracks 1 and 3 are set, and mag.txt lists just those, in track order, as
            // name=value lines.
            MagData magData = new MagData { track1 = "HELLO CARD", track1_format = MSG_ISO_Format.T1_Unit6_MAXChar76, track3 = "0123456789", track3_format = MSG_ISO_Format.T3_Unit4_MAXChar104 };
            Assert.Equal(CommonCardPrinterData_JobResult.SendJobReady, sdk.S_PrintWithMagOneside(Card(model, Color.Red, Color.White), ref magData));
            Assert.Equal(new[] { "track1=HELLO CARD", "track3=0123456789" }, File.ReadAllLines(Released(model + "_" + port, "mag.txt")));
            Assert.Equal(Color.FromArgb(255, 0, 0), Pixel(Released(model + "_" + port, "front.ppm"), 5, 5));
        }

        [Fact]
        public void PrintWithMagBothsideRecordsTheTrackAndBothSides()
        {
            CardPrinterSdk sdk = Open(CommonCardPrinterData_PrinterModel.K30, CommonCardPrinterData_PrinterConnection.LAN);
            // Track 2 is the only track; the '=' in its data is kept, so the line reads
            // track2=1234=5678.
            MagData magData = new MagData { track2 = "1234=5678", track2_format = MSG_ISO_Format.T2_Unit4_MAXChar37 };
            Assert.Equal(CommonCardPrinterData_JobResult.SendJobReady, sdk.S_PrintWithMagBothside(Card(CommonCardPrinterData_PrinterModel.K30, Color.Red, Color.White), Card(CommonCardPrinterData_PrinterModel.K30, Color.Blue, Color.Blue), ref magData));
            Assert.Equal(new[] { "track2=1234=5678" }, File.ReadAllLines(Released("K30_LAN", "mag.txt")));
            Assert.Equal(Color.FromArgb(0, 0, 255), Pixel(Released("K30_LAN", "back.ppm"), 5, 5));
        }

        [Theory]
        [InlineData(CommonCardPrinterData_PrinterConnection.USB)]
        [InlineData(CommonCardPrinterData_PrinterConnection.LAN)]
        public void WriteMGNeedsTheCardAtTheEncoderAndTextItsFormatTakes(CommonCardPrinterData_PrinterConnection port)
        {
            CardPrinterSdk sdk = Open(CommonCardPrinterData_PrinterModel.K30, port);
            MagData magData = new MagData { track1 = "lower case", track1_format = MSG_ISO_Format.T1_Unit6_MAXChar76, track2 = "1234", track2_format = MSG_ISO_Format.T2_Unit4_MAXChar37 };
            // Lower-case text is refused for the track 1 format even with no card loaded, so the
            // text is checked first. With track 1 cleared, only track 2 remains and the card
            // position decides: NoCard, then CommandSequenceError at the retransfer position, then
            // SendJobReady at the mag encoder.
            Assert.Equal(CommonCardPrinterData_JobResult.WrongParameters, sdk.M_WriteMG(ref magData));
            magData.track1 = null;
            Assert.Equal(CommonCardPrinterData_JobResult.NoCard, sdk.M_WriteMG(ref magData));
            sdk.M_Load(CommonCardPrinterData_CardPosition.RetransferPosition, CommonCardPrinterData_CardFlip.NO, CommonCardPrinterData_FilmInit.Adjusted, CommonCardPrinterData_ImmediateFlag.AfterFinish);
            Assert.Equal(CommonCardPrinterData_JobResult.CommandSequenceError, sdk.M_WriteMG(ref magData));
            sdk.M_Move(CommonCardPrinterData_CardPosition.MgEncoder, CommonCardPrinterData_CardFlip.NO, CommonCardPrinterData_FilmInit.Adjusted, CommonCardPrinterData_ImmediateFlag.AfterFinish);
            Assert.Equal(CommonCardPrinterData_JobResult.SendJobReady, sdk.M_WriteMG(ref magData));
        }

        [Fact]
        public void ImageHelpersConvertAndCheckImages()
        {
            CardPrinterSdk sdk = Open(CommonCardPrinterData_PrinterModel.K30, CommonCardPrinterData_PrinterConnection.USB);
            // RGB (200, 100, 50) gives Y 205, M 155 and C 55 at the first pixel: Y = 255 − 50, M =
            // 255 − 100 and C = 255 − 200.
            Bitmap card = Card(CommonCardPrinterData_PrinterModel.K30, Color.FromArgb(200, 100, 50), Color.White);
            YMCK_Data data = new YMCK_Data();
            Assert.Equal(0, sdk.C_GetYMCKfromBitmap(card, ref data));
            Assert.Equal(new byte[] { 205, 155, 55 }, new[] { data.Y[0], data.M[0], data.C[0] });
            data = new YMCK_Data();
            // An 8bpp image yields only a K plane of 1036 × 664 bytes and no Y plane. A 518 × 332
            // image is refused with -1.
            Assert.Equal(0, sdk.C_GetYMCKfromBitmap(new Bitmap(1036, 664, PixelFormat.Format8bppIndexed), ref data));
            Assert.Null(data.Y);
            Assert.Equal(1036 * 664, data.K.Length);
            Assert.Equal(-1, sdk.C_GetYMCKfromBitmap(new Bitmap(518, 332, PixelFormat.Format24bppRgb), ref data));
            // S_PrintOneside refuses a 32bpp image and a width of 1037, one pixel over the K30
            // size.
            Assert.Equal(CommonCardPrinterData_JobResult.WrongParameters, sdk.S_PrintOneside(new Bitmap(1036, 664, PixelFormat.Format32bppArgb)));
            Assert.Equal(CommonCardPrinterData_JobResult.WrongParameters, sdk.S_PrintOneside(new Bitmap(1037, 664, PixelFormat.Format24bppRgb)));
            // An 8bpp image has no Y, M and C planes: the job stops at the first plane refused.
            Assert.Equal(CommonCardPrinterData_JobResult.WrongParameters, sdk.S_PrintOneside(new Bitmap(1036, 664, PixelFormat.Format8bppIndexed)));

            string path = Path.Combine(Path.GetTempPath(), "mirero-card.bmp");
            card.Save(path, ImageFormat.Bmp);
            // The same file loads with the opened SDK but answers null with a new CardPrinterSdk
            // that was never initialized; a missing path also answers null.
            Assert.NotNull(sdk.C_LoadImage(path));
            Assert.Null(new CardPrinterSdk().C_LoadImage(path));
            Assert.Null(sdk.C_LoadImage(path + ".missing"));

            Bitmap small = new Bitmap(518, 332, PixelFormat.Format24bppRgb);
            using (Graphics graphics = Graphics.FromImage(small))
            {
                graphics.Clear(Color.White);
            }
            // The 518 × 332 card comes back at 1036 × 664 in 24bpp. The text drawn at (0, 0) is
            // dark enough that some pixel among the first 200 on row 60 has red below 128.
            Bitmap text = sdk.C_WriteStringToImage(small, "CARD", "DejaVu Sans", 40, FontStyle.Bold, Color.Black, 0, 0);
            Assert.Equal(new Size(1036, 664), text.Size);
            Assert.Equal(PixelFormat.Format24bppRgb, text.PixelFormat);
            Assert.Contains(Enumerable.Range(0, 200), x => text.GetPixel(x, 60).R < 128);
        }

        [Theory]
        [InlineData(CommonCardPrinterData_PrinterConnection.USB)]
        [InlineData(CommonCardPrinterData_PrinterConnection.LAN)]
        public void ICControlNeedsTheCardAtItsEncoder(CommonCardPrinterData_PrinterConnection port)
        {
            CardPrinterSdk sdk = Open(CommonCardPrinterData_PrinterModel.K30, port);
            // With no card, ICControl answers NoCard. With the card at the contact IC encoder,
            // asking for the contactless IC answers CommandSequenceError, and the contact IC
            // works.
            Assert.Equal(CommonCardPrinterData_JobResult.NoCard, sdk.M_ICControl(CommonCardPrinterData_ICType.ContactIC, CommonCardPrinterData_ICControlAction.Contact));
            sdk.M_Load(CommonCardPrinterData_CardPosition.ContactIcEncoder, CommonCardPrinterData_CardFlip.NO, CommonCardPrinterData_FilmInit.Adjusted, CommonCardPrinterData_ImmediateFlag.AfterFinish);
            Assert.Equal(CommonCardPrinterData_JobResult.CommandSequenceError, sdk.M_ICControl(CommonCardPrinterData_ICType.NoContactIC, CommonCardPrinterData_ICControlAction.Contact));
            Assert.Equal(CommonCardPrinterData_JobResult.SendJobReady, sdk.M_ICControl(CommonCardPrinterData_ICType.ContactIC, CommonCardPrinterData_ICControlAction.Contact));
        }

        [Theory]
        [InlineData(CommonCardPrinterData_PrinterConnection.USB, "USB IC Encoder 0", -50)]
        [InlineData(CommonCardPrinterData_PrinterConnection.LAN, "K60 LAN IC Encoder", 50)]
        public void SmartCardSessionExchangesApdus(CommonCardPrinterData_PrinterConnection port, string reader, long readOnlyAttribute)
        {
            CardPrinterSdk sdk = Open(CommonCardPrinterData_PrinterModel.K60, port);
            // USB opens a winscard session and LAN one through the library's NetSCard calls, both
            // from the same SDK methods. InlineData gives the reader name and the ATR-setting
            // answer each path reports.
            CommonCardPrinterData_SCARD_PROTOCOL active = CommonCardPrinterData_SCARD_PROTOCOL.SCARD_PROTOCOL_UNDEFINED;
            Assert.Equal(0, sdk.M_SCardOpen());
            if (port == CommonCardPrinterData_PrinterConnection.LAN)
            {
                // The printer's reader needs the card in contact at the contact IC encoder.
                Assert.Equal(unchecked((int)0x8010000C), sdk.M_SCardConnect(null, CommonCardPrinterData_SCARD_SHARE_MODE.SCARD_SHARE_SHARED, CommonCardPrinterData_SCARD_PROTOCOL.SCARD_PROTOCOL_T1, ref active));
                sdk.M_Load(CommonCardPrinterData_CardPosition.ContactIcEncoder, CommonCardPrinterData_CardFlip.NO, CommonCardPrinterData_FilmInit.Adjusted, CommonCardPrinterData_ImmediateFlag.AfterFinish);
                sdk.M_ICControl(CommonCardPrinterData_ICType.ContactIC, CommonCardPrinterData_ICControlAction.Contact);
            }
            // Asking for T0 or T1 connects with T1, which the active protocol then reports.
            Assert.Equal(0, sdk.M_SCardConnect(null, CommonCardPrinterData_SCARD_SHARE_MODE.SCARD_SHARE_SHARED, CommonCardPrinterData_SCARD_PROTOCOL.SCARD_PROTOCOL_T0 | CommonCardPrinterData_SCARD_PROTOCOL.SCARD_PROTOCOL_T1, ref active));
            Assert.Equal(CommonCardPrinterData_SCARD_PROTOCOL.SCARD_PROTOCOL_T1, active);

            // pci starts as T0, so the check after the second transmit shows it was overwritten
            // with the protocol the answer came back on.
            CommonCardPrinterData_SCARD_PCI pci = CommonCardPrinterData_SCARD_PCI.SCARD_PCI_T0;
            byte[] recv = new byte[64];
            Int32 length = recv.Length;
            // An ISO 7816 UPDATE BINARY writes three bytes at offset 0x10 and is answered by
            // status 90 00 alone.
            byte[] update = { 0x00, 0xD6, 0x00, 0x10, 0x03, 0x01, 0x02, 0x03 };
            Assert.Equal(0, sdk.M_SCardTransmit(CommonCardPrinterData_SCARD_PCI.SCARD_PCI_T1, update, update.Length, ref pci, ref recv, ref length));
            Assert.Equal(new byte[] { 0x90, 0x00 }, recv.Take(length));
            byte[] read = { 0x00, 0xB0, 0x00, 0x10, 0x03 };
            // length is reset to the buffer size before each transmit, since it comes back holding
            // the number of bytes received. The READ BINARY of three bytes at 0x10 returns the
            // bytes written, then 90 00.
            length = recv.Length;
            Assert.Equal(0, sdk.M_SCardTransmit(CommonCardPrinterData_SCARD_PCI.SCARD_PCI_T1, read, read.Length, ref pci, ref recv, ref length));
            Assert.Equal(new byte[] { 0x01, 0x02, 0x03, 0x90, 0x00 }, recv.Take(length));
            Assert.Equal(CommonCardPrinterData_SCARD_PCI.SCARD_PCI_T1, pci);

            CommonCardPrinterData_SCardReaderState state = new CommonCardPrinterData_SCardReaderState();
            Assert.Equal(0, sdk.M_SCardGetStatusChange(0, ref state));
            // The reader name comes back as bytes and is rebuilt into a string for the check.
            // cbAtr must equal the ATR array's length, and the ATR starts with 0x3B.
            Assert.Equal(reader, new string(state.szReader.Select(c => (char)c).ToArray()));
            Assert.Equal(0x20u, state.dwEventState & 0x20u);
            Assert.Equal((int)state.cbAtr, state.rgbAtr.Length);
            Assert.Equal(0x3B, state.rgbAtr[0]);
            // Setting the ATR attribute is refused with a code whose sign differs between USB and
            // LAN, as InlineData gives, while setting CWT succeeds on both.
            Assert.Equal(readOnlyAttribute, sdk.M_SCardSetAttrib(CommonCardPrinterData_SCardAttribID.SCARD_ATTR_ATR_STRING, new byte[] { 0x3B }, 1));
            Assert.Equal(0, sdk.M_SCardSetAttrib(CommonCardPrinterData_SCardAttribID.SCARD_ATTR_CURRENT_CWT, new byte[] { 0x0D }, 1));
            Assert.Equal(0, sdk.M_SCardDisconnect(CommonCardPrinterData_SCARD_DisconnectPosition.SCARD_LEAVE_CARD));
            Assert.Equal(0, sdk.M_SCardClose());
        }

        [Fact]
        public void DiagnosticsAndBuffersAreUsbOnly()
        {
            CardPrinterSdk sdk = Open(CommonCardPrinterData_PrinterModel.K30, CommonCardPrinterData_PrinterConnection.USB);
            // A test count of 0 is refused, and buffer 7 returns the bytes written to it.
            Assert.Equal(CommonCardPrinterData_JobResult.SendJobReady, sdk.M_SendDiagnostic(CommonCardPrinterData_SelfTestMode.PrintingTest, CommonCardPrinterData_SelfTestPattern.Standard, 1));
            Assert.Equal(CommonCardPrinterData_JobResult.WrongParameters, sdk.M_SendDiagnostic(CommonCardPrinterData_SelfTestMode.PrintingTest, CommonCardPrinterData_SelfTestPattern.Standard, 0));
            byte[] written = { 1, 2, 3, 4 }, read = new byte[4];
            Assert.Equal(CommonCardPrinterData_JobResult.SendJobReady, sdk.M_WriteBuffer(7, written, 4));
            Assert.Equal(CommonCardPrinterData_JobResult.SendJobReady, sdk.M_ReadBuffer(7, read, 4));
            Assert.Equal(written, read);

            // After a LAN Open, the same diagnostics and buffer calls and S_ExitDisplay all answer
            // CannnotSendJob.
            sdk = Open(CommonCardPrinterData_PrinterModel.K30, CommonCardPrinterData_PrinterConnection.LAN);
            Assert.Equal(CommonCardPrinterData_JobResult.CannnotSendJob, sdk.M_SendDiagnostic(CommonCardPrinterData_SelfTestMode.PrintingTest, CommonCardPrinterData_SelfTestPattern.Standard, 1));
            Assert.Equal(CommonCardPrinterData_JobResult.CannnotSendJob, sdk.M_ReadBuffer(7, read, 4));
            Assert.Equal(CommonCardPrinterData_JobResult.CannnotSendJob, sdk.S_ExitDisplay());
        }

        [Fact]
        public void LcdDisplayShowsTheImageReportsTheButtonAndReleasesTheLcd()
        {
            CardPrinterSdk sdk = Open(CommonCardPrinterData_PrinterModel.K30, CommonCardPrinterData_PrinterConnection.USB);
            CommonCardPrinterData_stampTextInstruction text = new CommonCardPrinterData_stampTextInstruction("DejaVu Sans", 8, FontStyle.Regular, 2, 0);
            // The LCD image is 128 × 32 with the middle label null and the backlight left at
            // default. A 64 × 32 image is refused.
            Bitmap lcd = sdk.C_GetImageForLCD(null, "Take card", default, text, "OK", null, "NO");
            Assert.Equal(new Size(128, 32), lcd.Size);
            Assert.Equal(CommonCardPrinterData_JobResult.WrongParameters, sdk.S_DisplayLCDImage(new Bitmap(64, 32), CommonCardPrinterData_LCDBacklightColor.Green));
            // The printer reports the right button as the last one released.
            sdk.M_WriteBuffer((Int32)CommonCardPrinterData_BufferID.LCD_TIMER, new byte[] { 3, 0, 0, 0 }, 4);
            CommonCardPrinterData_LastReleasedButton button = CommonCardPrinterData_LastReleasedButton.NoAction;
            Assert.Equal(CommonCardPrinterData_JobResult.SendJobReady, sdk.S_CustomLcdDisplay(lcd, CommonCardPrinterData_LCDBacklightColor.Green, 10, ref button));
            Assert.Equal(CommonCardPrinterData_LastReleasedButton.RightButton, button);
            // LCD_STAMP_IMAGE is read back as 516 bytes. The first byte holds the backlight
            // colour, and some byte after the first four is not 0xFF.
            byte[] shown = new byte[516];
            sdk.M_ReadBuffer((Int32)CommonCardPrinterData_BufferID.LCD_STAMP_IMAGE, shown, shown.Length);
            Assert.Equal((byte)CommonCardPrinterData_LCDBacklightColor.Green, shown[0]);
            Assert.Contains(shown.Skip(4), b => b != 0xFF);
            byte[] shownAgain = new byte[516];
            // Showing the same image with S_DisplayLCDImage leaves the same bytes in the buffer,
            // so both paths write it the same way.
            sdk.S_DisplayLCDImage(lcd, CommonCardPrinterData_LCDBacklightColor.Green);
            sdk.M_ReadBuffer((Int32)CommonCardPrinterData_BufferID.LCD_STAMP_IMAGE, shownAgain, shownAgain.Length);
            Assert.Equal(shown, shownAgain);
            // After S_CustomLcdDisplay has reported the right button, S_GetLastReleasedButton
            // answers NoAction.
            Assert.Equal(CommonCardPrinterData_JobResult.SendJobReady, sdk.S_GetLastReleasedButton(ref button));
            Assert.Equal(CommonCardPrinterData_LastReleasedButton.NoAction, button);
        }

        [Fact]
        public void StatusPositionAndErrorConvertToText()
        {
            CardPrinterSdk sdk = new CardPrinterSdk();
            // Parsing is case-sensitive: "busy" gives StatusNotSupported. ErrorJamMG prints as
            // "ErrorJam(MG)", WrongPosition prints as "WrongParameters", and an undefined job
            // result prints as "Undefined Error".
            Assert.Equal(CommonCardPrinterData_PrinterStatus.Busy, sdk.StringToCardPrinterStatus("Busy"));
            Assert.Equal(CommonCardPrinterData_PrinterStatus.StatusNotSupported, sdk.StringToCardPrinterStatus("busy"));
            Assert.Equal("ErrorJam(MG)", sdk.CardPrinterStatusToString(CommonCardPrinterData_PrinterStatus.ErrorJamMG));
            Assert.Equal("MgEncoder", sdk.CardPositionToString(CommonCardPrinterData_CardPosition.MgEncoder));
            Assert.Equal("WrongParameters", sdk.CardPositionToString(CommonCardPrinterData_CardPosition.WrongPosition));
            Assert.Equal("Jam(Hopper)", sdk.CardPrinterErrorToString(CommonCardPrinterData_JobResult.JamHopper));
            Assert.Equal("Undefined Error", sdk.CardPrinterErrorToString((CommonCardPrinterData_JobResult)12345));
        }

        /// <summary>
        /// A new SDK on the given printer, with the card path cleared.
        /// </summary>
        static CardPrinterSdk Open(CommonCardPrinterData_PrinterModel model, CommonCardPrinterData_PrinterConnection port)
        {
            CardPrinterSdk sdk = new CardPrinterSdk();
            // USB printers are addressed as the model with "U1", so K30 gives "K30U1"; LAN
            // printers are at 127.0.0.1.
            string address = port == CommonCardPrinterData_PrinterConnection.USB ? model + "U1" : "127.0.0.1";
            Assert.Equal((int)CommonCardPrinterData_PrinterStatus.Ready, sdk.X_Initialize(model, port, address));
            // This mechanical-initialization rezero is what leaves ReadPosition at -1 when a test
            // begins. Both asserts stop the test early if the printer is not ready.
            Assert.Equal(CommonCardPrinterData_JobResult.SendJobReady, sdk.M_Rezero(CommonCardPrinterData_RezeroAction.MechanicalInitialization));
            return sdk;
        }

        static Bitmap Card(CommonCardPrinterData_PrinterModel model, Color left, Color right)
        {
            // The sizes are those each model accepts: 2072 × 1328 for K60 and 1036 × 664
            // otherwise, in 24bpp RGB.
            Bitmap bitmap = model == CommonCardPrinterData_PrinterModel.K60 ? new Bitmap(2072, 1328, PixelFormat.Format24bppRgb) : new Bitmap(1036, 664, PixelFormat.Format24bppRgb);
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                // The right colour fills the whole card first, then the left half, Width / 2
                // columns, is painted over it. For K30, columns 0 to 517 take the left colour and
                // columns 518 on keep the right.
                graphics.Clear(right);
                graphics.FillRectangle(new SolidBrush(left), 0, 0, bitmap.Width / 2, bitmap.Height);
            }
            return bitmap;
        }

        /// <summary>
        /// The newest file of a released card that the printer stand-in wrote for that library.
        /// </summary>
        static string Released(string library, string suffix)
        {
            // Files match as library, "-card", anything, "-", suffix, such as
            // K30_USB-card*-front.ppm, and the newest by last write time wins. Last throws if none
            // was written.
            return new DirectoryInfo("printed-cards").GetFiles(library + "-card*-" + suffix).OrderBy(f => f.LastWriteTimeUtc).Last().FullName;
        }

        /// <summary>
        /// The colour of a pixel of a PPM file.
        /// </summary>
        static Color Pixel(string ppm, int x, int y)
        {
            byte[] bytes = File.ReadAllBytes(ppm);
            // Only the first 32 bytes are read as header. Split on whitespace into at most five
            // parts, they give the magic, width, height and maximum value, with the fifth part
            // taking the rest.
            string[] header = System.Text.Encoding.ASCII.GetString(bytes, 0, 32).Split((char[])null, 5, StringSplitOptions.RemoveEmptyEntries);
            int width = int.Parse(header[1]);
            // Pixel data is taken from the end of the file at three bytes per pixel, so the
            // header's exact length does not matter. For a 1036 × 664 card the data starts 2063712
            // bytes before the end, and pixel (5, 5) lies 15555 bytes into it.
            int start = bytes.Length - width * int.Parse(header[2]) * 3 + (y * width + x) * 3;
            return Color.FromArgb(bytes[start], bytes[start + 1], bytes[start + 2]);
        }
    }
}
