/*
 * Stand-in for the printer vendor's library (models K30 and K60, by USB or LAN): not the real
 * library, and no printer behind it. One source built four times with -DMODEL=30|60 -DLAN=0|1,
 * giving libK30_USB.so, libK30_LAN.so, libK60_USB.so and libK60_LAN.so.
 * It keeps the printer's state in memory and computes every answer from that state and the
 * input. Each released card is written as PPM files into ./printed-cards/.
 * The interface is the one of the ABI shared with the C# bridge; everything else is static.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#if LAN
#include "card.c"  /* the smart card in the IC encoder, reached by the NetSCard calls */
#endif

#if MODEL == 60
#define W 2072
#define H 1328
#else
#define W 1036
#define H 664
#endif
#define PLANE (W * H)

#define STR2(x) #x
#define STR(x) STR2(x)
#define PRODUCT "K" STR(MODEL)
#if LAN
#define LIB PRODUCT "_LAN"
#else
#define LIB PRODUCT "_USB"
#endif
#define OUT_DIR "printed-cards"

enum { OK = 0, COMM = -8, WRONG = -10, NO_CARD = 0x2D000, SEQ = 0x52A00 };
enum { POS_RETRANSFER, POS_CONTACT_IC, POS_CONTACTLESS_IC, POS_MG, POS_NG, POS_RELEASE };
enum { P_K, P_C, P_M, P_Y, P_UV, P_PO, NPLANES };  /* the USB colour numbers */

static uint8_t *buf[2][NPLANES];  /* image buffers; NULL: no image received */
static uint8_t *film[NPLANES];    /* planes printed on the film; NULL: not printed */
static uint8_t lut[4][256];       /* LUTs of K, C, M, Y */
static int lut_len[4];

static struct {
    int in, pos, back_up;
    int contact;        /* 0 none, 1 contact IC, 2 contactless IC */
    uint8_t *side[2];   /* RGB of the front and the back; NULL while unprinted */
    char mag[3][105];
    int mag_set[3];
#if LAN
    card_t chip;
#endif
} card;
static int released;    /* cards released so far */
static uint32_t loaded; /* cards loaded so far (the chip's serial number) */

/* magnetic formats: USB code, LAN code, track, bits a character, maximum length */
static const struct { int usb, lan, track, bits, max; } mg[] = {
    { 0xa6, 0x16, 1, 6, 76 }, { 0xa7, 0x17, 1, 7, 69 }, { 0xa8, 0x18, 1, 6, 79 },
    { 0xb4, 0x24, 2, 4, 37 },
    { 0xc4, 0x34, 3, 4, 104 }, { 0xc7, 0x37, 3, 7, 69 }, { 0xc6, 0x36, 3, 6, 79 },
};
#define NMG ((int)(sizeof mg / sizeof mg[0]))

static uint8_t *plane_alloc(uint8_t **p)
{
    if (!*p)
        *p = malloc(PLANE);
    return *p;
}

/* a card side, RGB, white until printed on */
static uint8_t *side_alloc(uint8_t **s)
{
    if (!*s)
        *s = memset(malloc(3 * (size_t)PLANE), 255, 3 * (size_t)PLANE);
    return *s;
}

static void plane_free(uint8_t **p)
{
    free(*p);
    *p = NULL;
}

static void film_clear(void)
{
    for (int p = 0; p < NPLANES; p++)
        plane_free(&film[p]);
}

static void save_card(void)
{
    char path[96];
    int n = ++released;
    mkdir(OUT_DIR, 0777);
    side_alloc(&card.side[0]);  /* an unprinted front is white */
    for (int s = 0; s < 2; s++) {
        snprintf(path, sizeof path, OUT_DIR "/" LIB "-card%d-%s.ppm", n, s ? "back" : "front");
        FILE *f = card.side[s] ? fopen(path, "wb") : NULL;
        if (f) {
            fprintf(f, "P6\n%d %d\n255\n", W, H);
            fwrite(card.side[s], 3, PLANE, f);
            fclose(f);
        }
    }
    if (card.mag_set[0] || card.mag_set[1] || card.mag_set[2]) {
        snprintf(path, sizeof path, OUT_DIR "/" LIB "-card%d-mag.txt", n);
        FILE *f = fopen(path, "w");
        for (int t = 0; f && t < 3; t++)
            if (card.mag_set[t])
                fprintf(f, "track%d=%s\n", t + 1, card.mag[t]);
        if (f)
            fclose(f);
    }
}

/* The card leaves the printer: released (files written) or through the NG outlet. */
static void card_out(int release)
{
    if (release)
        save_card();
    free(card.side[0]);
    free(card.side[1]);
    memset(&card, 0, sizeof card);
}

static int do_load(int pos, int flip)
{
    if (pos < POS_RETRANSFER || pos > POS_MG || (flip != 0 && flip != 1))
        return WRONG;
    if (card.in)
        return SEQ;
    card.in = 1;
    card.pos = pos;
    card.back_up = flip;
    loaded++;
#if LAN
    card_reset(&card.chip, loaded);
#endif
    return OK;
}

static int do_move(int pos, int flip)
{
    if (pos < POS_RETRANSFER || pos > POS_RELEASE || (flip != 0 && flip != 1))
        return WRONG;
    if (!card.in)
        return NO_CARD;
    if (pos >= POS_NG) {
        card_out(pos == POS_RELEASE);
        return OK;
    }
    if (pos != card.pos)
        card.contact = 0;  /* leaving the encoder ends the IC contact */
    card.pos = pos;
    card.back_up ^= flip;
    return OK;
}

static int do_rezero(int action)
{
    if (action != 0)
        return action == 1 ? OK : WRONG;
    if (card.in)
        card_out(0);
    film_clear();
    return OK;
}

static int do_ic(int type, int action)
{
    if ((type != 0 && type != 1) || (action != 0 && action != 1))
        return WRONG;
    if (!card.in)
        return NO_CARD;
    if (card.pos != POS_CONTACT_IC + type)
        return SEQ;
    card.contact = action == 0 ? type + 1 : 0;
    return OK;
}

static int do_image(int p, const uint8_t *data, int len, int b)
{
    if (p < 0 || len != PLANE || !data || (b != 0 && b != 1))
        return WRONG;
    memcpy(plane_alloc(&buf[b][p]), data, PLANE);
    return OK;
}

static int do_lut(int p, const uint8_t *table, int len)
{
    if (p < P_K || p > P_Y || len < 0 || len > 256 || (len && !table))
        return WRONG;
    if (len)
        memcpy(lut[p], table, (size_t)len);
    lut_len[p] = len;
    return OK;
}

/* PrintColor bits (YMC 1, K 2, UV 4, PO 8) to a set of planes, -1 if unknown.
   The MAC address bits 0x10 and 0x20 are taken and change nothing. */
static int color_planes(int color)
{
    static const int planes[4] = { 1 << P_Y | 1 << P_M | 1 << P_C, 1 << P_K, 1 << P_UV, 1 << P_PO };
    if ((color & ~0x3F) || !(color & 0xF))
        return -1;
    int m = 0;
    for (int i = 0; i < 4; i++)
        if (color >> i & 1)
            m |= planes[i];
    return m;
}

/* Prints the buffer's planes onto the film through the LUTs, or (erase) clears them from both. */
static int do_print(int color, int b, int erase)
{
    int m = color_planes(color);
    if (m < 0 || (b != 0 && b != 1))
        return WRONG;
    for (int p = 0; p < NPLANES; p++)
        if (!erase && (m >> p & 1) && !buf[b][p])
            return SEQ;
    for (int p = 0; p < NPLANES; p++) {
        if (!(m >> p & 1))
            continue;
        if (erase) {
            plane_free(&buf[b][p]);
            plane_free(&film[p]);
            continue;
        }
        const uint8_t *s = buf[b][p];
        uint8_t *f = plane_alloc(&film[p]);
        int n = p <= P_Y ? lut_len[p] : 0;
        for (int i = 0; i < PLANE; i++)
            f[i] = s[i] < n ? lut[p][s[i]] : s[i];
    }
    return OK;
}

static int ink(int p, int i)
{
    return film[p] ? film[p][i] : 0;
}

static uint8_t tone(int v)
{
    return (uint8_t)(v < 0 ? 0 : v);
}

/* Film -> upper side of the card: each ink takes its share away from the side's colour
   (white on a new side: R = 255 - C - K ...). The film is used up. Then maybe turn or release. */
static int do_transfer(int turn, int release)
{
    if (!card.in)
        return NO_CARD;
    if (card.pos != POS_RETRANSFER)
        return SEQ;
    int any = 0;
    for (int p = 0; p < NPLANES; p++)
        any |= film[p] != NULL;
    if (!any)
        return SEQ;
    uint8_t *rgb = side_alloc(&card.side[card.back_up]);
    for (int i = 0; i < PLANE; i++) {
        int k = ink(P_K, i);
        rgb[3 * i] = tone(rgb[3 * i] - ink(P_C, i) - k);
        rgb[3 * i + 1] = tone(rgb[3 * i + 1] - ink(P_M, i) - k);
        rgb[3 * i + 2] = tone(rgb[3 * i + 2] - ink(P_Y, i) - k);
    }
    film_clear();
    card.back_up ^= turn;
    if (release)
        card_out(1);
    return OK;
}

/* f: index in mg[], -1 for an unknown format */
static int do_mag(int f, const uint8_t *data, int len)
{
    if (f < 0 || len < 0 || len > mg[f].max || (len && !data))
        return WRONG;
    int lo = 0x20, hi = 0x7E;             /* 7-bit: printable ASCII */
    if (mg[f].bits == 4)
        lo = 0x30, hi = 0x3F;             /* '0'-'9' and ":;<=>?" */
    else if (mg[f].bits == 6)
        hi = 0x5F;                        /* ' ' to '_' */
    for (int i = 0; i < len; i++)
        if (data[i] < lo || data[i] > hi)
            return WRONG;
    if (!card.in)
        return NO_CARD;
    if (card.pos != POS_MG)
        return SEQ;
    int t = mg[f].track - 1;
    if (len)
        memcpy(card.mag[t], data, (size_t)len);
    card.mag[t][len] = 0;
    card.mag_set[t] = 1;
    return OK;
}

#if !LAN
/* ---------------------------------------------------------------- USB */
#define ADDR PRODUCT "U1"
#define LCD_STAMP_IMAGE 0x20
/* the one printer is at slot 0, id 0 */
#define AT_SLOT(expr) ((slot) != 0 || (id) != 0 ? COMM : (expr))
/* load, move, testUnitReady: the answer goes to *status */
#define AT_ADDR(expr) \
    if (!addr || strcmp(addr, ADDR)) { *status = COMM; return -1; } \
    *status = (expr); return 0

static uint8_t fw[256][4096];  /* firmware buffers: what was last written to each */

/* LCD picture: 128x32, 1 bit a pixel, MSB leftmost, 1 = light, bottom row first */
static void save_lcd(const uint8_t *d)
{
    mkdir(OUT_DIR, 0777);
    FILE *f = fopen(OUT_DIR "/" LIB "-lcd.pbm", "wb");
    if (!f)
        return;
    fprintf(f, "P4\n128 32\n");
    for (int y = 0; y < 32; y++)
        for (int x = 0; x < 16; x++)
            fputc(~d[(31 - y) * 16 + x] & 0xFF, f);  /* PBM: 1 = black */
    fclose(f);
}

#define BAD_BUFFER(id, data, length) \
    ((id) < 0 || (id) > 255 || (length) < 0 || (length) > 4096 || ((length) && !(data)))

static int do_write_buffer(int bufferId, const uint8_t *data, int length)
{
    if (BAD_BUFFER(bufferId, data, length) || (bufferId == LCD_STAMP_IMAGE && length != 516))
        return WRONG;
    memset(fw[bufferId], 0, sizeof fw[0]);
    if (length)
        memcpy(fw[bufferId], data, (size_t)length);
    if (bufferId == LCD_STAMP_IMAGE)
        save_lcd(data + 4);  /* after colour, 255, 255, 255 */
    return OK;
}

static int do_read_buffer(int bufferId, uint8_t *data, int length)
{
    if (BAD_BUFFER(bufferId, data, length))
        return WRONG;
    if (length)
        memcpy(data, fw[bufferId], (size_t)length);
    return OK;
}

static int do_diagnostic(int mode, int count)
{
    if (mode < 1 || (mode > 5 && mode != 0x10) || count < 1)
        return WRONG;
    return card.in ? SEQ : OK;
}

static int mg_usb(int format)
{
    for (int f = 0; f < NMG; f++)
        if (mg[f].usb == format)
            return f;
    return -1;
}

static int get_vendor(uint8_t *b)
{
    memset(b, 0, 512);
    memcpy(b + 8, PRODUCT "     ", 8);
    return OK;
}

static int get_position(uint8_t *b)
{
    memset(b, 0, 8);
    b[0] = card.in ? 0 : 4;
    b[7] = (uint8_t)card.pos;
    return OK;
}

int scanPrinter(int *slot, int *id) { *slot = 0; *id = 0; return 0; }
int scanPrinterNext(int *slot, int *id) { return -1; }
int testUnitReady(const char *addr, int *status, int a, int b, int c, int d) { AT_ADDR(OK); }
int load(const char *addr, int *status, int position, int flip, int filmInit, int immed)
{ AT_ADDR(do_load(position, flip)); }
int move(const char *addr, int *status, int position, int flip, int filmInit, int immed)
{ AT_ADDR(do_move(position, flip)); }
int getVendorIdentification(int slot, int id, unsigned char *b) { return AT_SLOT(get_vendor(b)); }
int readPosition(int slot, int id, unsigned char *b) { return AT_SLOT(get_position(b)); }
int Rezero(int slot, int id, int action) { return AT_SLOT(do_rezero(action)); }
int retransfer(int slot, int id, int immed) { return AT_SLOT(do_transfer(0, 0)); }
int retransferAndTurn(int slot, int id, int immed) { return AT_SLOT(do_transfer(1, 0)); }
int retransferAndEject(int slot, int id, int immed) { return AT_SLOT(do_transfer(0, 1)); }
int print(int slot, int id, int color, int buffer, int immed)
{ return AT_SLOT(do_print(color, buffer, 0)); }
int securityPrint(int slot, int id, int color, int buffer, int immed)
{ return AT_SLOT(do_print(color, buffer, 1)); }
int ICControl(int slot, int id, int type, int action) { return AT_SLOT(do_ic(type, action)); }
/* colour: K 0, C 1, M 2, Y 3, UV 4, PO 5 (the plane numbers) */
int imageOut(int slot, int id, int color, const unsigned char *plane, int length, int buffer)
{ return AT_SLOT(do_image(color >= P_K && color <= P_PO ? color : -1, plane, length, buffer)); }
/* colour: K 0, C 2, M 4, Y 6 */
int defineLUT(int slot, int id, int color, int length, const unsigned char *table)
{ return AT_SLOT(do_lut(color >= 0 && color <= 6 && color % 2 == 0 ? color / 2 : -1, table, length)); }
int sendDiagnostic(int slot, int id, int mode, int pattern, int count)
{ return AT_SLOT(do_diagnostic(mode, count)); }
int writeBuffer(int slot, int id, int bufferId, const unsigned char *data, int length)
{ return AT_SLOT(do_write_buffer(bufferId, data, length)); }
int readBuffer(int slot, int id, int bufferId, unsigned char *data, int length)
{ return AT_SLOT(do_read_buffer(bufferId, data, length)); }
int writeMG(int slot, int id, int format, const unsigned char *data, int length)
{ return AT_SLOT(do_mag(mg_usb(format), data, length)); }

#else
/* ---------------------------------------------------------------- LAN */
#define IP "127.0.0.1"
/* the model names printerList gives, as the ABI sets them */
#if MODEL == 60
#define MODEL_NAME "CX-7600"
#else
#define MODEL_NAME "CX-7000"
#endif
/* every call with an ip: the answer goes to *status */
#define AT_IP(expr) \
    if (!ip || strcmp(ip, IP)) { *status = COMM; return -1; } \
    *status = (expr); return 0

static int sc_open, sc_conn;  /* smart-card session and connection */
static uint32_t sc_proto;     /* active protocol of the connection */

/* LAN colour bit (Y 1, M 2, C 4, K 8, PO 0x20, UV 0x40) to a plane, -1 if unknown */
static int lan_plane(int bit)
{
    switch (bit) {
    case 1: return P_Y;
    case 2: return P_M;
    case 4: return P_C;
    case 8: return P_K;
    case 0x20: return P_PO;
    case 0x40: return P_UV;
    default: return -1;
    }
}

/* the format must be of that track */
static int mg_lan(int track, int format)
{
    for (int f = 0; f < NMG; f++)
        if (mg[f].lan == format)
            return mg[f].track == track ? f : -1;
    return -1;
}

/* print on card: then flip 1 turns the card; dest 0 keeps it, 5 releases it */
static int do_print_on_card(int dest, int flip)
{
    if ((dest != POS_RETRANSFER && dest != POS_RELEASE) || (flip != 0 && flip != 1))
        return WRONG;
    return do_transfer(flip, dest == POS_RELEASE);
}

static int get_vendor(uint8_t *b)
{
    memset(b, 0, 512);
    b[2] = sizeof PRODUCT - 1;
    memcpy(b + 3, PRODUCT, sizeof PRODUCT - 1);
    return OK;
}

static int get_position(uint8_t *b)
{
    memset(b, 0, 8);
    b[0] = 1;
    b[2] = card.in ? 0 : 4;
    b[3] = (uint8_t)card.pos;
    return OK;
}

int printerList(unsigned char *b, int *count)
{
    memset(b, 0, 104);
    b[24] = 127;
    b[27] = 1;
    memcpy(b + 40, MODEL_NAME, sizeof MODEL_NAME - 1);
    *count = 1;
    return 1;
}

int testUnitReady(const char *ip, int *status, int a, int b, int c, int d) { AT_IP(OK); }
int load(const char *ip, int *status, int position, int flip, int filmInit, int immed)
{ AT_IP(do_load(position, flip)); }
int move(const char *ip, int *status, int position, int flip, int filmInit, int immed)
{ AT_IP(do_move(position, flip)); }
int Rezero(const char *ip, int *status, int action, int unused) { AT_IP(do_rezero(action)); }
int ICControl(const char *ip, int *status, int type, int action, int unused)
{ AT_IP(do_ic(type, action)); }
int imageOut(const char *ip, int *status, int color, const unsigned char *plane, int length,
             int buffer, int dest, int flip, int immed)
{ AT_IP(do_image(lan_plane(color), plane, length, buffer)); }
int LUTOut(const char *ip, int *status, int color, const unsigned char *table, int length,
           int a, int b, int c, int d)
{ AT_IP(do_lut(color <= 8 ? lan_plane(color) : -1, table, length)); }
int printOnFilm(const char *ip, int *status, int color, int plane, int length, int buffer,
                int dest, int flip, int immed)
{ AT_IP(do_print(color, buffer, 0)); }
int printOnCard(const char *ip, int *status, int color, int plane, int length, int mode,
                int dest, int flip, int immed)
{ AT_IP(do_print_on_card(dest, flip)); }
int securityPrint(const char *ip, int *status, int color, int plane, int length, int buffer,
                  int dest, int flip, int immed)
{ AT_IP(do_print(color, buffer, 1)); }
int getVendorIdentification(const char *ip, int *status, unsigned char *b) { AT_IP(get_vendor(b)); }
int readPosition(const char *ip, int *status, unsigned char *b) { AT_IP(get_position(b)); }
int writeMG(const char *ip, int *status, int track, int format, const unsigned char *data,
            int length)
{ AT_IP(do_mag(mg_lan(track, format), data, length)); }

/* the chip of the card in contact at the contact IC encoder */
static int chip_present(void)
{
    return card.in && card.pos == POS_CONTACT_IC && card.contact == 1;
}

int NetSCardOpen(const char *ip, const char *model)
{
    if (!ip || strcmp(ip, IP))
        return (int)SCARD_E_READER_UNAVAILABLE;
    if (!model || strcmp(model, PRODUCT))
        return (int)SCARD_E_UNKNOWN_READER;
    sc_open = 1;
    sc_conn = 0;
    return 0;
}

int NetSCardConnect(uint32_t share, uint32_t preferred, uint32_t *active)
{
    if (!sc_open)
        return (int)SCARD_E_INVALID_HANDLE;
    if (share < 1 || share > 3)
        return (int)SCARD_E_INVALID_VALUE;
    if (!chip_present())
        return (int)SCARD_E_NO_SMARTCARD;
    uint32_t p = card_protocol(share, preferred);
    if (p == NO_PROTOCOL)
        return (int)SCARD_E_PROTO_MISMATCH;
    sc_conn = 1;
    sc_proto = p;
    *active = p;
    return 0;
}

/* pci: 1 T0, 2 T1, 3 RAW; it must be the connection's protocol */
int NetSCardTransmit(int pci, const unsigned char *apdu, int len, int *recvPci,
                     unsigned char *recv, int *recvLen)
{
    static const uint32_t bits[] = { 0, SCARD_PROTOCOL_T0, SCARD_PROTOCOL_T1, SCARD_PROTOCOL_RAW };
    if (!sc_conn)
        return (int)SCARD_E_INVALID_HANDLE;
    if (!chip_present())
        return (int)SCARD_W_REMOVED_CARD;
    if (pci < 1 || pci > 3)
        return (int)SCARD_E_INVALID_PARAMETER;
    if (bits[pci] != sc_proto)
        return (int)SCARD_E_PROTO_MISMATCH;
    uint8_t out[258];
    int n = card_apdu(&card.chip, apdu, len, out);
    if (*recvLen < n) {
        *recvLen = n;
        return (int)SCARD_E_INSUFFICIENT_BUFFER;
    }
    memcpy(recv, out, (size_t)n);
    *recvLen = n;
    *recvPci = pci;
    return 0;
}

/* answers at once: no card at the encoder is SCARD_STATE_EMPTY */
int NetSCardGetStatusChange(uint32_t timeout, signed char *reader, int *readerLen,
                            uint32_t *current, uint32_t *event, uint32_t *atrLen,
                            unsigned char *atr)
{
    static const char name[] = PRODUCT " LAN IC Encoder";
    if (!sc_open)
        return (int)SCARD_E_INVALID_HANDLE;
    memcpy(reader, name, sizeof name - 1);
    *readerLen = sizeof name - 1;
    uint32_t ev = SCARD_STATE_EMPTY;
    *atrLen = 0;
    if (chip_present()) {
        ev = SCARD_STATE_PRESENT | (sc_conn ? SCARD_STATE_INUSE : 0);
        memcpy(atr, card_atr, sizeof card_atr);
        *atrLen = sizeof card_atr;
    }
    if (ev != (*current & ~SCARD_STATE_CHANGED))
        ev |= SCARD_STATE_CHANGED;
    *event = ev;
    return 0;
}

int NetSCardSetAttrib(uint32_t id, const unsigned char *data, uint32_t len)
{
    return sc_conn ? (int)attr_set(id, data, len) : (int)SCARD_E_INVALID_HANDLE;
}

int NetSCardDisconnect(uint32_t disposition)
{
    if (!sc_conn)
        return (int)SCARD_E_INVALID_HANDLE;
    if (disposition > 3)
        return (int)SCARD_E_INVALID_VALUE;
    sc_conn = 0;
    return 0;
}

int NetSCardClose(void)
{
    if (!sc_open)
        return (int)SCARD_E_INVALID_HANDLE;
    sc_open = sc_conn = 0;
    return 0;
}

/* the stand-in never hands out memory */
int NetSCardFreeMemory(signed char *p)
{
    return p ? (int)SCARD_E_INVALID_PARAMETER : 0;
}
#endif
