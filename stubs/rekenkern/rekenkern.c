/*
 * Stand-in for the native calculation engine AssetsDataSupplierCpp.dll.
 *
 * It exports the three functions the AssetsDataSupplier facade calls. Each reads the facade's
 * DataSupplier/Request XML (UTF-16) and writes a DataSupplier/Response XML (UTF-16) into the
 * caller's buffer, at most responseBuffer - 1 characters and a terminating 0. The engine's database
 * is a text file named by the request's ConnectionString ("Data Source=<path>"), one dwelling a
 * line, fields separated by ';':
 *   postcode;huisnummer;toevoeging;vhe;bouwjaar;woningtype;woningsubtype;gebruiksoppervlakte;
 *   energieindex;energielabel;opnamedatum;aantal vertrekken[;opgewekte kWh[;warmte GJ]]
 * Lines starting with '#' are comments. The answers are computed from the request and that file
 * with the simple model below; they are not the real engine's.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <ctype.h>
#include <uchar.h>

/* energy use per year */
#define GAS_M3_PER_M2_PER_INDEX 10.0 /* gas: floor area x energy index x this */
#define GAS_M3_PER_PERSOON 60.0      /* warm water per person */
#define GAS_M3_KOKEN 40.0            /* cooking on gas */
#define ELEK_KWH_BASIS 1200.0
#define ELEK_KWH_PER_PERSOON 600.0
#define ELEK_KWH_KOKEN 250.0         /* cooking on electricity */
#define WATER_M3_PER_PERSOON 46.0
#define CO2_KG_PER_M3_GAS 1.78
#define CO2_KG_PER_KWH 0.40
/* rent benefit, per month; incomes per year */
#define HUURGRENS 879.66
#define BASISHUUR 200.0
#define BASISHUUR_PER_EURO_INKOMEN 0.006
#define AANDEEL_BOVEN_BASISHUUR 0.8
#define INKOMENSGRENS_ALLEEN 33000.0
#define INKOMENSGRENS_PARTNER 45000.0

#define MAXTEXT 65536

typedef struct { char text[MAXTEXT]; size_t len; } Buf;

static void put(Buf *b, const char *s)
{
    size_t n = strlen(s);
    if (b->len + n >= MAXTEXT) n = MAXTEXT - 1 - b->len;
    memcpy(b->text + b->len, s, n);
    b->len += n;
    b->text[b->len] = 0;
}

static void put_escaped(Buf *b, const char *s)
{
    char one[2] = {0, 0};
    for (; *s; s++) {
        if (*s == '&') put(b, "&amp;");
        else if (*s == '<') put(b, "&lt;");
        else if (*s == '>') put(b, "&gt;");
        else { one[0] = *s; put(b, one); }
    }
}

/* a number with a decimal point, whatever the process locale */
static void put_number(Buf *b, double v, int decimals)
{
    char s[64];
    long scale = decimals == 2 ? 100 : 1;
    long long r = (long long)(v * scale + (v < 0 ? -0.5 : 0.5));
    if (decimals == 2)
        snprintf(s, sizeof s, "%s%lld.%02lld", r < 0 ? "-" : "", llabs(r) / 100, llabs(r) % 100);
    else
        snprintf(s, sizeof s, "%lld", r);
    put(b, s);
}

static void put_element(Buf *b, const char *tag, const char *value)
{
    put(b, "<"); put(b, tag); put(b, ">");
    put_escaped(b, value);
    put(b, "</"); put(b, tag); put(b, ">");
}

static void put_number_element(Buf *b, const char *tag, double value, int decimals)
{
    put(b, "<"); put(b, tag); put(b, ">");
    put_number(b, value, decimals);
    put(b, "</"); put(b, tag); put(b, ">");
}

static double parse_number(const char *s)
{
    double v = 0, frac = 0.1;
    int sign = 1, exp = 0, esign = 1;
    while (isspace((unsigned char)*s)) s++;
    if (*s == '-') { sign = -1; s++; } else if (*s == '+') s++;
    for (; isdigit((unsigned char)*s); s++) v = v * 10 + (*s - '0');
    if (*s == '.')
        for (s++; isdigit((unsigned char)*s); s++, frac /= 10) v += (*s - '0') * frac;
    if (*s == 'e' || *s == 'E') {
        s++;
        if (*s == '-') { esign = -1; s++; } else if (*s == '+') s++;
        for (; isdigit((unsigned char)*s); s++) exp = exp * 10 + (*s - '0');
    }
    for (; exp > 0; exp--) v = esign > 0 ? v * 10 : v / 10;
    return sign * v;
}

/* UTF-16 request to UTF-8 text */
static char *from_utf16(const char16_t *in)
{
    size_t n = 0;
    while (in[n]) n++;
    char *out = malloc(n * 3 + 1), *o = out;
    for (size_t i = 0; i < n; i++) {
        unsigned c = in[i];
        if (c < 0x80) *o++ = (char)c;
        else if (c < 0x800) { *o++ = (char)(0xC0 | (c >> 6)); *o++ = (char)(0x80 | (c & 0x3F)); }
        else { *o++ = (char)(0xE0 | (c >> 12)); *o++ = (char)(0x80 | ((c >> 6) & 0x3F)); *o++ = (char)(0x80 | (c & 0x3F)); }
    }
    *o = 0;
    return out;
}

/* UTF-8 response to UTF-16 in the caller's buffer, never past it */
static void to_utf16(const char *in, char16_t *out, int size)
{
    int o = 0;
    const unsigned char *s = (const unsigned char *)in;
    while (*s && o < size - 1) {
        unsigned c = *s++;
        if (c >= 0xE0) { c = ((c & 0x0F) << 12) | ((s[0] & 0x3F) << 6) | (s[1] & 0x3F); s += 2; }
        else if (c >= 0xC0) { c = ((c & 0x1F) << 6) | (s[0] & 0x3F); s += 1; }
        out[o++] = (char16_t)c;
    }
    if (size > 0) out[o] = 0;
}

/* The text of the first <tag> between from and to (to NULL: end of text), unescaped; "" if absent. */
static void element(const char *from, const char *to, const char *tag, char *value, size_t size)
{
    char open[128], close[128];
    snprintf(open, sizeof open, "<%s>", tag);
    snprintf(close, sizeof close, "</%s>", tag);
    value[0] = 0;
    const char *start = strstr(from, open);
    if (!start || (to && start >= to)) return;
    start += strlen(open);
    const char *end = strstr(start, close);
    if (!end) return;
    size_t o = 0;
    for (const char *p = start; p < end && o < size - 1; p++) {
        if (*p == '&') {
            const char *names[] = {"&amp;", "&lt;", "&gt;", "&quot;", "&apos;"}, chars[] = "&<>\"'";
            for (int i = 0; i < 5; i++)
                if (!strncmp(p, names[i], strlen(names[i]))) { value[o++] = chars[i]; p += strlen(names[i]) - 1; break; }
            continue;
        }
        value[o++] = *p;
    }
    value[o] = 0;
}

/* the part of the text inside <tag ...> ... </tag>, or 0 */
static int section(const char *text, const char *tag, const char **from, const char **to)
{
    char open[128], close[128];
    snprintf(open, sizeof open, "<%s", tag);
    snprintf(close, sizeof close, "</%s>", tag);
    const char *p = text;
    while ((p = strstr(p, open)) != NULL) {
        char next = p[strlen(open)];
        if (next == '>' || next == ' ') break;
        p++;
    }
    if (!p) return 0;
    *from = p;
    *to = strstr(p, close);
    return *to != NULL;
}

static double number_in(const char *from, const char *to, const char *tag)
{
    char value[256];
    element(from, to, tag, value, sizeof value);
    return parse_number(value);
}

static int count(const char *text, const char *what)
{
    int n = 0;
    for (const char *p = text; (p = strstr(p, what)) != NULL; p += strlen(what)) n++;
    return n;
}

typedef struct {
    char vhe[64], woningtype[128], woningsubtype[128], energielabel[16], opnamedatum[32];
    int bouwjaar, vertrekken;
    double oppervlakte, energieindex, opgewekt, warmte;
} Woning;

static void normalize_postcode(const char *in, char *out, size_t size)
{
    size_t o = 0;
    for (; *in && o < size - 1; in++)
        if (!isspace((unsigned char)*in)) out[o++] = (char)toupper((unsigned char)*in);
    out[o] = 0;
}

/* Finds the request's address in the data file. 1: found; 0: not found; -1: no data file. */
static int find_woning(const char *request, Woning *w, Buf *errors)
{
    char cs[1024], postcode[64], wanted[64], toevoeging[64], nummer[32], line[2048];
    element(request, NULL, "ConnectionString", cs, sizeof cs);
    element(request, NULL, "postCode", postcode, sizeof postcode);
    element(request, NULL, "huisNummer", nummer, sizeof nummer);
    element(request, NULL, "huisNummerToevoeging", toevoeging, sizeof toevoeging);
    normalize_postcode(postcode, wanted, sizeof wanted);

    char *path = NULL;
    for (char *p = cs; *p; p++)
        if (!strncasecmp(p, "Data Source=", 12)) { path = p + 12; break; }
    if (path) path[strcspn(path, ";")] = 0;
    FILE *f = path ? fopen(path, "r") : NULL;
    if (!f) {
        put(errors, "<Error>");
        put_escaped(errors, "Geen verbinding met de database: ");
        put_escaped(errors, path ? path : "geen Data Source in de connectionstring");
        put(errors, "</Error>");
        return -1;
    }
    int found = 0;
    while (!found && fgets(line, sizeof line, f)) {
        line[strcspn(line, "\r\n")] = 0;
        if (line[0] == '#' || line[0] == 0) continue;
        char *fields[14] = {0};
        int n = 0;
        for (char *p = line; n < 14; n++) {
            fields[n] = p;
            p = strchr(p, ';');
            if (!p) { n++; break; }
            *p++ = 0;
        }
        if (n < 12) continue;
        char pc[64];
        normalize_postcode(fields[0], pc, sizeof pc);
        if (strcmp(pc, wanted) || atoi(fields[1]) != atoi(nummer) || strcasecmp(fields[2], toevoeging)) continue;
        memset(w, 0, sizeof *w);
        snprintf(w->vhe, sizeof w->vhe, "%s", fields[3]);
        w->bouwjaar = atoi(fields[4]);
        snprintf(w->woningtype, sizeof w->woningtype, "%s", fields[5]);
        snprintf(w->woningsubtype, sizeof w->woningsubtype, "%s", fields[6]);
        w->oppervlakte = parse_number(fields[7]);
        w->energieindex = parse_number(fields[8]);
        snprintf(w->energielabel, sizeof w->energielabel, "%s", fields[9]);
        snprintf(w->opnamedatum, sizeof w->opnamedatum, "%s", fields[10]);
        w->vertrekken = atoi(fields[11]);
        if (n > 12) w->opgewekt = parse_number(fields[12]);
        if (n > 13) w->warmte = parse_number(fields[13]);
        found = 1;
    }
    fclose(f);
    if (!found) {
        put(errors, "<Error>");
        put_escaped(errors, "Adres niet gevonden in de database: ");
        put_escaped(errors, postcode);
        put(errors, " ");
        put_escaped(errors, nummer);
        if (toevoeging[0]) { put(errors, " "); put_escaped(errors, toevoeging); }
        put(errors, "</Error>");
    }
    return found;
}

static int respond(Buf *errors, Buf *results, char16_t *response, int responseBuffer)
{
    static Buf out;
    out.len = 0;
    out.text[0] = 0;
    put(&out, "<?xml version=\"1.0\" encoding=\"UTF-16\"?><DataSupplier><Response><Errors>");
    put(&out, errors->text);
    put(&out, "</Errors><Warnings /><Information />");
    if (errors->len == 0) put(&out, results->text);
    put(&out, "</Response></DataSupplier>");
    to_utf16(out.text, response, responseBuffer);
    return errors->len == 0 ? 0 : 1;
}

static void print_file(const char *dir, const char *name, const char *text)
{
    char path[2048];
    snprintf(path, sizeof path, "%s/%s", dir, name);
    FILE *f = fopen(path, "w");
    if (f) { fputs(text, f); fclose(f); }
}

/* the yearly cost of one product: price per unit x use + standing charge */
static double kosten(const char *request, const char *product, double gebruik)
{
    const char *from, *to;
    if (!section(request, product, &from, &to)) return 0;
    return number_in(from, to, "PrijsPerEenheid") * gebruik + number_in(from, to, "Vastrecht");
}

int getMaatwerkEnergieVerbruik(const char16_t *request, char16_t *response, int responseBuffer)
{
    static Buf errors, results;
    errors.len = results.len = 0;
    errors.text[0] = results.text[0] = 0;
    char *req = from_utf16(request), flag[16], koken[16], dir[1024];
    Woning w;

    if (find_woning(req, &w, &errors) == 1) {
        int personen = count(req, "<Persoon>");
        element(req, NULL, "isElektrischKoken", koken, sizeof koken);
        int elektrisch = !strcmp(koken, "true");

        double gas = w.oppervlakte * w.energieindex * GAS_M3_PER_M2_PER_INDEX + GAS_M3_PER_PERSOON * personen
                     + (elektrisch ? 0 : GAS_M3_KOKEN);
        double elek = ELEK_KWH_BASIS + ELEK_KWH_PER_PERSOON * personen + (elektrisch ? ELEK_KWH_KOKEN : 0);
        double netto = elek > w.opgewekt ? elek - w.opgewekt : 0;
        double water = WATER_M3_PER_PERSOON * personen;
        double lasten = kosten(req, "Gas", gas) + kosten(req, "Elektriciteit", netto) + kosten(req, "Water", water);

        put(&results, "<EnergyCalculationResults><goedDoorgerekend>true</goedDoorgerekend>");
        put_number_element(&results, "gasverbruik", gas, 2);
        put_number_element(&results, "elektriciteitsverbruik", elek, 2);
        put_number_element(&results, "geproduceerdeElektriciteit", w.opgewekt, 2);
        put_number_element(&results, "warmteverbruik", w.warmte, 2);
        put_number_element(&results, "co2Uitstoot", gas * CO2_KG_PER_M3_GAS + netto * CO2_KG_PER_KWH, 2);
        put(&results, "</EnergyCalculationResults><Woonlasten>");
        put_number_element(&results, "totaalEnergieLasten", lasten, 2);
        put_number_element(&results, "aantalVertrekken", w.vertrekken, 0);
        put(&results, "</Woonlasten>");
    }
    int result = respond(&errors, &results, response, responseBuffer);

    element(req, NULL, "printRekenkernInputOutput", flag, sizeof flag);
    element(req, NULL, "printRekenkernDir", dir, sizeof dir);
    if (!strcmp(flag, "True") && dir[0]) {
        char *antwoord = from_utf16(response);
        print_file(dir, "getMaatwerkEnergieVerbruik-input.xml", req);
        print_file(dir, "getMaatwerkEnergieVerbruik-output.xml", antwoord);
        free(antwoord);
    }
    free(req);
    return result;
}

int calculateHuurtoeslag(const char16_t *request, char16_t *response, int responseBuffer)
{
    static Buf errors, results;
    errors.len = results.len = 0;
    errors.text[0] = results.text[0] = 0;
    char *req = from_utf16(request), value[64];
    const char *from, *to;

    double inkomen = 0;
    int personen = 0;
    for (const char *p = req; section(p, "Persoon", &from, &to); p = to) {
        inkomen += number_in(from, to, "brutoInkomen");
        personen++;
    }
    if (personen == 0) put(&errors, "<Error>Geen personen opgegeven voor de huurtoeslag</Error>");

    double huur = number_in(req, NULL, "kalehuur") + number_in(req, NULL, "servicekosten");
    element(req, NULL, "partnerAanwezig", value, sizeof value);
    double inkomensgrens = !strcmp(value, "true") ? INKOMENSGRENS_PARTNER : INKOMENSGRENS_ALLEEN;
    element(req, NULL, "isZelfstandigeWoning", value, sizeof value);
    int zelfstandig = !strcmp(value, "true");
    element(req, NULL, "rechtOpHuurgrensoverschrijding", value, sizeof value);
    int boven_grens_toegestaan = !strcmp(value, "true");

    double toeslag = 0;
    if (zelfstandig && inkomen <= inkomensgrens && (huur <= HUURGRENS || boven_grens_toegestaan)) {
        double rekenhuur = huur > HUURGRENS ? HUURGRENS : huur;
        double basishuur = BASISHUUR + BASISHUUR_PER_EURO_INKOMEN * inkomen;
        if (rekenhuur > basishuur) toeslag = AANDEEL_BOVEN_BASISHUUR * (rekenhuur - basishuur);
    }
    put_number_element(&results, "TotaleHuurtoeslag", toeslag, 2);
    free(req);
    return respond(&errors, &results, response, responseBuffer);
}

int getWoninggegevens(const char16_t *request, char16_t *response, int responseBuffer)
{
    static Buf errors, results;
    errors.len = results.len = 0;
    errors.text[0] = results.text[0] = 0;
    char *req = from_utf16(request);
    Woning w;

    if (find_woning(req, &w, &errors) == 1) {
        put(&results, "<Woninggegevens>");
        put_element(&results, "vhe", w.vhe);
        put_number_element(&results, "bouwjaar", w.bouwjaar, 0);
        put_element(&results, "woningType", w.woningtype);
        put_element(&results, "woningsubType", w.woningsubtype);
        put_number_element(&results, "gebruiksoppervlakte", w.oppervlakte, 2);
        put_number_element(&results, "energieindex", w.energieindex, 2);
        put_element(&results, "energielabel", w.energielabel);
        put_element(&results, "opnamedatum", w.opnamedatum);
        put(&results, "</Woninggegevens>");
    }
    free(req);
    return respond(&errors, &results, response, responseBuffer);
}
