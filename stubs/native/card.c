/*
 * Stand-in for the smart card that sits in the printer's IC encoder: not a real card.
 * Included (#include "card.c") by printer.c (LAN smart-card calls) and winscard.c, so that
 * everything here stays static and nothing of it is exported.
 * It holds an ATR, a 256-byte memory, the selected file id and the reader attributes that were set.
 */
#include <stdint.h>
#include <string.h>

#define SCARD_S_SUCCESS             0x00000000u
#define SCARD_E_INVALID_HANDLE      0x80100003u
#define SCARD_E_INVALID_PARAMETER   0x80100004u
#define SCARD_E_NO_MEMORY           0x80100006u
#define SCARD_E_INSUFFICIENT_BUFFER 0x80100008u
#define SCARD_E_UNKNOWN_READER      0x80100009u
#define SCARD_E_NO_SMARTCARD        0x8010000Cu
#define SCARD_E_PROTO_MISMATCH      0x8010000Fu
#define SCARD_E_INVALID_VALUE       0x80100011u
#define SCARD_E_READER_UNAVAILABLE  0x80100017u
#define SCARD_E_UNSUPPORTED_FEATURE 0x80100022u
#define SCARD_W_REMOVED_CARD        0x80100069u
#define ERROR_NOT_SUPPORTED         50u

#define SCARD_PROTOCOL_T0   0x1u
#define SCARD_PROTOCOL_T1   0x2u
#define SCARD_PROTOCOL_RAW  0x10000u
#define SCARD_SHARE_DIRECT  3u

#define SCARD_STATE_CHANGED 0x2u
#define SCARD_STATE_EMPTY   0x10u
#define SCARD_STATE_PRESENT 0x20u
#define SCARD_STATE_INUSE   0x100u

/* T=0 and T=1 offered, 8 historical bytes "STAND-IN", then the check byte */
static const uint8_t card_atr[] = {
    0x3B, 0x88, 0x80, 0x01, 'S', 'T', 'A', 'N', 'D', '-', 'I', 'N', 0x6F
};

typedef struct {
    uint8_t mem[256];
    uint16_t file;     /* last SELECTed file id */
    uint8_t uid[4];
} card_t;

static void card_reset(card_t *c, uint32_t serial)
{
    memset(c, 0, sizeof *c);
    c->uid[0] = 0x04;  /* the rest of the UID is the card's serial number */
    c->uid[1] = (uint8_t)(serial >> 16);
    c->uid[2] = (uint8_t)(serial >> 8);
    c->uid[3] = (uint8_t)serial;
}

static int sw(uint8_t *out, int n, uint16_t status)
{
    out[n] = (uint8_t)(status >> 8);
    out[n + 1] = (uint8_t)status;
    return n + 2;
}

/* Answers one APDU into out (at most 258 bytes); returns the answer length. */
static int card_apdu(card_t *c, const uint8_t *a, int len, uint8_t *out)
{
    if (len < 4)
        return sw(out, 0, 0x6700);
    int off = a[2] << 8 | a[3];
    int p3 = len > 4 ? a[4] : 0;
    if (a[0] == 0xFF && a[1] == 0xCA) {  /* GET DATA: the UID */
        memcpy(out, c->uid, 4);
        return sw(out, 4, 0x9000);
    }
    switch (a[1]) {
    case 0xA4:  /* SELECT: file id from the data, else from P1P2 */
        c->file = (uint16_t)(len >= 7 && p3 >= 2 ? a[5] << 8 | a[6] : off);
        return sw(out, 0, 0x9000);
    case 0xB0:  /* READ BINARY: Le 0 means 256 */
        if (p3 == 0)
            p3 = 256;
        if (off + p3 > 256)
            return sw(out, 0, 0x6B00);
        memcpy(out, c->mem + off, (size_t)p3);
        return sw(out, p3, 0x9000);
    case 0xD6:  /* UPDATE BINARY */
        if (len < 5 + p3)
            return sw(out, 0, 0x6700);
        if (off + p3 > 256)
            return sw(out, 0, 0x6B00);
        memcpy(c->mem + off, a + 5, (size_t)p3);
        return sw(out, 0, 0x9000);
    default:
        return sw(out, 0, 0x6D00);
    }
}

#define NO_PROTOCOL 0xFFFFFFFFu

/* Active protocol for a connection, or NO_PROTOCOL (SCARD_E_PROTO_MISMATCH). */
static uint32_t card_protocol(uint32_t share, uint32_t preferred)
{
    if (preferred & SCARD_PROTOCOL_T1)
        return SCARD_PROTOCOL_T1;
    if (preferred & SCARD_PROTOCOL_T0)
        return SCARD_PROTOCOL_T0;
    return share == SCARD_SHARE_DIRECT ? 0 : NO_PROTOCOL;
}

/* Reader attributes: the read-only ones (marked "Obtain only") cannot be set. */
static int attr_readonly(uint32_t id)
{
    static const uint32_t ro[] = {
        0x00090300, 0x00030124, 0x00080201, 0x0008020B, 0x00040131,
        0x00090303, 0x00010100, 0x00090304, 0x00090301
    };
    for (size_t i = 0; i < sizeof ro / sizeof ro[0]; i++)
        if (ro[i] == id)
            return 1;
    return 0;
}

static struct { uint32_t id, len; uint8_t data[32]; } attrs[16];
static int attr_count;

static uint32_t attr_set(uint32_t id, const uint8_t *data, uint32_t len)
{
    if (attr_readonly(id))
        return ERROR_NOT_SUPPORTED;
    if (len > sizeof attrs[0].data || (len && !data))
        return SCARD_E_INVALID_PARAMETER;
    int i = 0;
    while (i < attr_count && attrs[i].id != id)
        i++;
    if (i == (int)(sizeof attrs / sizeof attrs[0]))
        return SCARD_E_NO_MEMORY;
    if (i == attr_count)
        attr_count++;
    attrs[i].id = id;
    attrs[i].len = len;
    if (len)
        memcpy(attrs[i].data, data, len);
    return SCARD_S_SUCCESS;
}
