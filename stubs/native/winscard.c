/*
 * Stand-in for the smart-card reader library (winscard) of the printer's IC encoder on USB:
 * not the real winscard, and no reader behind it. One reader, "USB IC Encoder 0", with one card
 * in it (card.c). Handles are 32-bit, strings UTF-16, SCARD_AUTOALLOCATE is honoured.
 * SCardControl echoes its input back, whatever the control code.
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include "card.c"

typedef int32_t LONG;
typedef uint32_t DWORD;
typedef uint8_t BYTE;
typedef struct { DWORD dwProtocol; DWORD cbPciLength; } SCARD_IO_REQUEST;
typedef struct {
    const uint16_t *szReader;
    void *pvUserData;
    DWORD dwCurrentState;
    DWORD dwEventState;
    DWORD cbAtr;
    BYTE rgbAtr[36];
} SCARD_READERSTATEW;

#define SCARD_AUTOALLOCATE 0xFFFFFFFFu
#define SCARD_POWERED 4   /* SCardStatusW state: powered, no protocol (direct connection) */
#define SCARD_SPECIFIC 6  /* SCardStatusW state: a protocol is set */
#define ATTR_VENDOR_NAME 0x00010100
#define ATTR_CURRENT_PROTOCOL_TYPE 0x00080201
#define ATTR_ICC_PRESENCE 0x00090300
#define ATTR_ATR_STRING 0x00090303

#define READER "USB IC Encoder 0"
#define NREADERS (sizeof READER + 1)  /* the multi-string: name, NUL, NUL */
#define MAXH 8

static DWORD contexts[MAXH];  /* live context handles; 0: free */
static struct { DWORD h, ctx, proto; } conns[MAXH];
static DWORD next_handle = 0x100;
static card_t chip;
static int chip_ready;

static int find_ctx(DWORD h)
{
    for (int i = 0; i < MAXH; i++)
        if (h && contexts[i] == h)
            return i;
    return -1;
}

static int find_conn(DWORD h)
{
    for (int i = 0; i < MAXH; i++)
        if (h && conns[i].h == h)
            return i;
    return -1;
}

static int is_reader(const uint16_t *w)
{
    if (!w)
        return 0;
    for (size_t i = 0; i < sizeof READER; i++)  /* the NUL too */
        if (w[i] != (uint8_t)READER[i])
            return 0;
    return 1;
}

static const uint16_t *readers(void)
{
    static uint16_t w[NREADERS];
    for (size_t i = 0; i < sizeof READER; i++)
        w[i] = (uint8_t)READER[i];
    return w;
}

/* Hands out count units of data as winscard does: out NULL asks for the length only;
   *len SCARD_AUTOALLOCATE makes out a pointer to a pointer that gets memory allocated here
   (the caller owns it); else a buffer of *len units that must be large enough. */
static LONG give(void *out, DWORD *len, const void *data, DWORD count, size_t unit)
{
    if (!len)
        return (LONG)SCARD_E_INVALID_PARAMETER;
    if (out && *len == SCARD_AUTOALLOCATE) {
        void *p = malloc(count * unit);
        memcpy(p, data, count * unit);
        *(void **)out = p;
    } else if (out) {
        if (*len < count) {
            *len = count;
            return (LONG)SCARD_E_INSUFFICIENT_BUFFER;
        }
        memcpy(out, data, count * unit);
    }
    *len = count;
    return SCARD_S_SUCCESS;
}

LONG SCardEstablishContext(DWORD scope, const void *r1, const void *r2, DWORD *context)
{
    if (scope > 2)
        return (LONG)SCARD_E_INVALID_VALUE;
    if (!context)
        return (LONG)SCARD_E_INVALID_PARAMETER;
    int i;
    for (i = 0; i < MAXH && contexts[i]; i++)
        ;
    if (i == MAXH)
        return (LONG)SCARD_E_NO_MEMORY;
    if (!chip_ready) {
        card_reset(&chip, 1);
        chip_ready = 1;
    }
    *context = contexts[i] = next_handle++;
    return SCARD_S_SUCCESS;
}

LONG SCardReleaseContext(DWORD context)
{
    int i = find_ctx(context);
    if (i < 0)
        return (LONG)SCARD_E_INVALID_HANDLE;
    contexts[i] = 0;
    for (int c = 0; c < MAXH; c++)  /* its connections end with it */
        if (conns[c].ctx == context)
            conns[c].h = conns[c].ctx = 0;
    return SCARD_S_SUCCESS;
}

LONG SCardListReadersW(DWORD context, const uint16_t *groups, uint16_t *names, DWORD *len)
{
    if (context && find_ctx(context) < 0)
        return (LONG)SCARD_E_INVALID_HANDLE;
    return give(names, len, readers(), NREADERS, sizeof(uint16_t));
}

LONG SCardConnectW(DWORD context, const uint16_t *reader, DWORD share, DWORD preferred,
                   DWORD *card, DWORD *active)
{
    if (find_ctx(context) < 0)
        return (LONG)SCARD_E_INVALID_HANDLE;
    if (!is_reader(reader))
        return (LONG)SCARD_E_UNKNOWN_READER;
    if (share < 1 || share > 3)
        return (LONG)SCARD_E_INVALID_VALUE;
    if (!card || !active)
        return (LONG)SCARD_E_INVALID_PARAMETER;
    DWORD p = card_protocol(share, preferred);
    if (p == NO_PROTOCOL)
        return (LONG)SCARD_E_PROTO_MISMATCH;
    int i;
    for (i = 0; i < MAXH && conns[i].h; i++)
        ;
    if (i == MAXH)
        return (LONG)SCARD_E_NO_MEMORY;
    conns[i].h = next_handle++;
    conns[i].ctx = context;
    conns[i].proto = p;
    *card = conns[i].h;
    *active = p;
    return SCARD_S_SUCCESS;
}

LONG SCardDisconnect(DWORD card, DWORD disposition)
{
    int i = find_conn(card);
    if (i < 0)
        return (LONG)SCARD_E_INVALID_HANDLE;
    if (disposition > 3)
        return (LONG)SCARD_E_INVALID_VALUE;
    conns[i].h = conns[i].ctx = 0;
    return SCARD_S_SUCCESS;
}

LONG SCardTransmit(DWORD card, const SCARD_IO_REQUEST *sendPci, const BYTE *send, DWORD sendLen,
                   SCARD_IO_REQUEST *recvPci, BYTE *recv, DWORD *recvLen)
{
    int i = find_conn(card);
    if (i < 0)
        return (LONG)SCARD_E_INVALID_HANDLE;
    if (!sendPci || !send || !recvLen)
        return (LONG)SCARD_E_INVALID_PARAMETER;
    if (sendPci->dwProtocol != conns[i].proto)
        return (LONG)SCARD_E_PROTO_MISMATCH;
    BYTE out[258];
    int n = card_apdu(&chip, send, (int)sendLen, out);
    LONG r = give(recv, recvLen, out, (DWORD)n, 1);
    if (r == SCARD_S_SUCCESS && recvPci) {
        recvPci->dwProtocol = conns[i].proto;
        recvPci->cbPciLength = sizeof *recvPci;
    }
    return r;
}

/* answers at once with the reader's state: the card is always present */
LONG SCardGetStatusChangeW(DWORD context, DWORD timeout, SCARD_READERSTATEW *states, DWORD count)
{
    if (find_ctx(context) < 0)
        return (LONG)SCARD_E_INVALID_HANDLE;
    if (count && !states)
        return (LONG)SCARD_E_INVALID_PARAMETER;
    DWORD ev = SCARD_STATE_PRESENT;
    for (int c = 0; c < MAXH; c++)
        if (conns[c].h)
            ev |= SCARD_STATE_INUSE;
    for (DWORD i = 0; i < count; i++)
        if (!is_reader(states[i].szReader))
            return (LONG)SCARD_E_UNKNOWN_READER;
    for (DWORD i = 0; i < count; i++) {
        SCARD_READERSTATEW *s = &states[i];
        s->dwEventState = ev | (ev != (s->dwCurrentState & ~SCARD_STATE_CHANGED)
                                ? SCARD_STATE_CHANGED : 0);
        s->cbAtr = sizeof card_atr;
        memcpy(s->rgbAtr, card_atr, sizeof card_atr);
    }
    return SCARD_S_SUCCESS;
}

LONG SCardStatusW(DWORD card, uint16_t *names, DWORD *len, DWORD *state, DWORD *protocol,
                  BYTE *atr, DWORD *atrLen)
{
    int i = find_conn(card);
    if (i < 0)
        return (LONG)SCARD_E_INVALID_HANDLE;
    LONG r = len ? give(names, len, readers(), NREADERS, sizeof(uint16_t)) : SCARD_S_SUCCESS;
    if (r == SCARD_S_SUCCESS && atrLen)
        r = give(atr, atrLen, card_atr, sizeof card_atr, 1);
    if (r != SCARD_S_SUCCESS)
        return r;
    if (state)
        *state = conns[i].proto ? SCARD_SPECIFIC : SCARD_POWERED;
    if (protocol)
        *protocol = conns[i].proto;
    return SCARD_S_SUCCESS;
}

LONG SCardGetAttrib(DWORD card, DWORD id, BYTE *attr, DWORD *len)
{
    static const BYTE present = 2;  /* card present */
    static const char vendor[] = "Stand-in";
    int i = find_conn(card);
    if (i < 0)
        return (LONG)SCARD_E_INVALID_HANDLE;
    switch (id) {
    case ATTR_ATR_STRING:
        return give(attr, len, card_atr, sizeof card_atr, 1);
    case ATTR_ICC_PRESENCE:
        return give(attr, len, &present, 1, 1);
    case ATTR_VENDOR_NAME:
        return give(attr, len, vendor, sizeof vendor - 1, 1);
    case ATTR_CURRENT_PROTOCOL_TYPE:
        return give(attr, len, &conns[i].proto, sizeof(DWORD), 1);
    }
    for (int a = 0; a < attr_count; a++)
        if (attrs[a].id == id)
            return give(attr, len, attrs[a].data, attrs[a].len, 1);
    return (LONG)SCARD_E_UNSUPPORTED_FEATURE;
}

LONG SCardSetAttrib(DWORD card, DWORD id, const BYTE *attr, DWORD len)
{
    if (find_conn(card) < 0)
        return (LONG)SCARD_E_INVALID_HANDLE;
    return (LONG)attr_set(id, attr, len);
}

/* echo: the input comes back as the output */
LONG SCardControl(DWORD card, DWORD code, const void *in, DWORD inLen, void *out, DWORD outLen,
                  DWORD *returned)
{
    if (find_conn(card) < 0)
        return (LONG)SCARD_E_INVALID_HANDLE;
    if (!returned || (inLen && (!in || !out)))
        return (LONG)SCARD_E_INVALID_PARAMETER;
    if (outLen < inLen)
        return (LONG)SCARD_E_INSUFFICIENT_BUFFER;
    if (inLen)
        memcpy(out, in, inLen);
    *returned = inLen;
    return SCARD_S_SUCCESS;
}
