/*
 * Stand-in for the native staging library (libTNM8), which can't be had here. It holds a few
 * made-up schemas for "tnm" and "eod" in plain tables, picks a schema for a tumour and answers
 * the same 22 calls the C# side declares in TNM8_Interop. Error codes are the values of
 * src/TNM8_Staging/ErrorCode.cs.
 */
#include <ctype.h>
#include <string.h>

enum { OK = 0, INVALID_ALGORITHM = 4, INVALID_INDEX = 5, INVALID_SITE = 7, INVALID_HIST = 8,
       INVALID_BEHAVIOR = 9, INVALID_SEX = 10, INVALID_SCHEMA_DISCRIMINATOR1 = 11,
       INVALID_SCHEMA_INDEX = 13, INVALID_TABLE_INDEX = 14, SCHEMA_NOT_APPLICABLE = 15,
       SCHEMA_DISCRIMINATOR_REQUIRED = 16 };

/* DataItem values from src/DataItem.cs; lists of them end with 0. */
enum { NONE = -1, CLINICAL_T = 1001, CLINICAL_N = 1002, CLINICAL_M = 1003, ER = 3827, KI67 = 3863,
       SEPARATE_TUMOR_NODULES = 3929, DISCRIMINATOR_1 = 3926, EOD_PRIMARY_TUMOR = 772 };

/* Column 0 holds the codes, column 1 describes them; rows end with a NULL code. */
typedef struct {
    const char *title; int item; const char *defaultValue;
    const char *notes[3]; const char *columns[2]; const char *rows[5][2];
} Table;

/* A schema fits a site and histology inside its ranges and, where set, discriminator 1. */
typedef struct {
    const char *id, *title, *chapter, *siteLow, *siteHigh, *histLow, *histHigh, *discriminator1;
    int ssdis[4]; int required[6]; const Table *tables[3];
} Schema;

static const Table ki67 = { "Ki-67 (MIB-1)", KI67, "XXX.9",
    { "Note 1: Record the percentage of positive cells.", "Note 2: Keep a decimal where one is given." },
    { "Code", "Description" },
    { { "000-100", "0 to 100 percent positive, whole number" },
      { "0.1-99.9", "0.1 to 99.9 percent positive, with a decimal" },
      { "XXX.9", "Not documented" } } };

static const Table clinicalT = { "Clinical T", CLINICAL_T, "",
    { "Note 1: Size is the largest dimension of the primary tumor." },
    { "cT", "Description" },
    { { "T0", "No evidence of primary tumor" }, { "T1", "Tumor 20 mm or less" },
      { "T2", "Tumor more than 20 mm" } } };

static const Table nodules = { "Separate Tumor Nodules", SEPARATE_TUMOR_NODULES, "9",
    { "Note 1: Nodules of the same histology only." },
    { "Code", "Description" },
    { { "0", "None" }, { "1", "Same lobe" }, { "2", "Other lobe" }, { "9", "Not documented" } } };

static const Table discriminator = { "Schema Discriminator 1: Nasopharynx/Pharyngeal Tonsil",
    DISCRIMINATOR_1, "",
    { "Note 1: Needed for site C111 only." },
    { "Code", "Description" },
    { { "1", "Nasopharynx" }, { "2", "Pharyngeal tonsil" } } };

static const Table primaryTumor = { "EOD Primary Tumor", EOD_PRIMARY_TUMOR, "999",
    { 0 },
    { "Code", "Description" },
    { { "000", "In situ" }, { "100", "Confined to the site of origin" }, { "700", "Distant spread" },
      { "999", "Unknown" } } };

static const Schema tnm[] = {
    { "breast", "Breast", "48", "C500", "C509", "8000", "8999", NULL,
      { ER, KI67 }, { CLINICAL_T, CLINICAL_N, CLINICAL_M, ER }, { &ki67, &clinicalT } },
    { "lung", "Lung", "36", "C340", "C349", "8000", "8999", NULL,
      { SEPARATE_TUMOR_NODULES }, { CLINICAL_T, CLINICAL_N, CLINICAL_M }, { &nodules, &clinicalT } },
};

static const Schema eod[] = {
    { "nasopharynx", "Nasopharynx", "9", "C110", "C119", "8000", "8999", "1",
      { DISCRIMINATOR_1 }, { 0 }, { &discriminator, &primaryTumor } },
    { "pharyngeal_tonsil", "Pharyngeal Tonsil", "9", "C111", "C111", "8000", "8999", "2",
      { DISCRIMINATOR_1 }, { 0 }, { &discriminator, &primaryTumor } },
};

static int count_items(const int *items) { int n = 0; while (items[n] != 0) n++; return n; }

static const Schema *schemas(const char *algorithm, int *n)
{
    *n = 0;
    if (algorithm && strcmp(algorithm, "tnm") == 0) { *n = sizeof tnm / sizeof tnm[0]; return tnm; }
    if (algorithm && strcmp(algorithm, "eod") == 0) { *n = sizeof eod / sizeof eod[0]; return eod; }
    return NULL;
}

static const Schema *schema_at(const char *algorithm, int i, int *ec)
{
    int n;
    const Schema *list = schemas(algorithm, &n);
    *ec = list == NULL ? INVALID_ALGORITHM : (i < 0 || i >= n) ? INVALID_SCHEMA_INDEX : OK;
    return *ec == OK ? &list[i] : NULL;
}

static int num_tables(const Schema *s) { int n = 0; while (n < 3 && s->tables[n]) n++; return n; }

static const Table *table_at(const char *algorithm, int i, int j, int *ec)
{
    const Schema *s = schema_at(algorithm, i, ec);
    if (s == NULL) return NULL;
    if (j < 0 || j >= num_tables(s)) { *ec = INVALID_TABLE_INDEX; return NULL; }
    return s->tables[j];
}

static int num_rows(const Table *t) { int n = 0; while (n < 5 && t->rows[n][0]) n++; return n; }
static int num_notes(const Table *t) { int n = 0; while (n < 3 && t->notes[n]) n++; return n; }

/* Answers the item at index j of a 0-ended list, or 0 with INVALID_INDEX. */
static int item_at(const int *items, int j, int *ec)
{
    if (j < 0 || j >= count_items(items)) { *ec = INVALID_INDEX; return 0; }
    return items[j];
}

static int is_code(const char *s, char first, int digits)
{
    if (s == NULL) return 0;
    if (first) { if (*s != first) return 0; s++; }
    for (int k = 0; k < digits; k++) if (!isdigit((unsigned char)s[k])) return 0;
    return s[digits] == '\0';
}

const char *TNM_GetVersion(void) { return "TNM8 stand-in 1.0"; }

const char *TNM_CalculateSchemaID(const char *algorithm, const char *site, const char *hist,
    const char *behavior, const char *sex, const char *discriminator1, const char *discriminator2,
    int *ec)
{
    int n, fits = 0;
    const Schema *list = schemas(algorithm, &n), *found = NULL;
    (void)discriminator2; /* no schema here is told apart by a second discriminator */

    if (list == NULL) { *ec = INVALID_ALGORITHM; return ""; }
    if (!is_code(site, 'C', 3)) { *ec = INVALID_SITE; return ""; }
    if (!is_code(hist, 0, 4)) { *ec = INVALID_HIST; return ""; }
    if (!is_code(behavior, 0, 1)) { *ec = INVALID_BEHAVIOR; return ""; }
    if (!is_code(sex, 0, 1)) { *ec = INVALID_SEX; return ""; }

    for (int i = 0; i < n; i++) {
        const Schema *s = &list[i];
        if (strcmp(site, s->siteLow) < 0 || strcmp(site, s->siteHigh) > 0) continue;
        if (strcmp(hist, s->histLow) < 0 || strcmp(hist, s->histHigh) > 0) continue;
        fits++;
        if (found == NULL || (discriminator1 && s->discriminator1 && strcmp(discriminator1, s->discriminator1) == 0))
            found = s;
    }

    if (fits == 0) { *ec = SCHEMA_NOT_APPLICABLE; return ""; }
    if (fits > 1) {
        if (discriminator1 == NULL || discriminator1[0] == '\0') { *ec = SCHEMA_DISCRIMINATOR_REQUIRED; return ""; }
        if (found->discriminator1 == NULL || strcmp(discriminator1, found->discriminator1) != 0) { *ec = INVALID_SCHEMA_DISCRIMINATOR1; return ""; }
    }
    *ec = OK;
    return found->id;
}

int TNM_NumSchemas(const char *algorithm) { int n; schemas(algorithm, &n); return n; }

const char *TNM_GetSchemaID(const char *algorithm, int i, int *ec)
{ const Schema *s = schema_at(algorithm, i, ec); return s ? s->id : ""; }

const char *TNM_GetSchemaTitle(const char *algorithm, int i, int *ec)
{ const Schema *s = schema_at(algorithm, i, ec); return s ? s->title : ""; }

const char *TNM_GetSchemaChapterNumber(const char *algorithm, int i, int *ec)
{ const Schema *s = schema_at(algorithm, i, ec); return s ? s->chapter : ""; }

int TNM_GetNumSSDIs(const char *algorithm, int i, int *ec)
{ const Schema *s = schema_at(algorithm, i, ec); return s ? count_items(s->ssdis) : 0; }

int TNM_GetSSDI(const char *algorithm, int i, int j, int *ec)
{ const Schema *s = schema_at(algorithm, i, ec); return s ? item_at(s->ssdis, j, ec) : 0; }

int TNM_GetNumRequiredDataItemsForTNMStaging(const char *algorithm, int i, int *ec)
{ const Schema *s = schema_at(algorithm, i, ec); return s ? count_items(s->required) : 0; }

int TNM_GetRequiredDataItemForTNMStaging(const char *algorithm, int i, int j, int *ec)
{ const Schema *s = schema_at(algorithm, i, ec); return s ? item_at(s->required, j, ec) : 0; }

int TNM_GetNumSchemaTables(const char *algorithm, int i, int *ec)
{ const Schema *s = schema_at(algorithm, i, ec); return s ? num_tables(s) : 0; }

const char *TNM_GetTableTitle(const char *algorithm, int i, int j, int *ec)
{ const Table *t = table_at(algorithm, i, j, ec); return t ? t->title : ""; }

int TNM_GetTableDataItem(const char *algorithm, int i, int j, int *ec)
{ const Table *t = table_at(algorithm, i, j, ec); return t ? t->item : 0; }

const char *TNM_GetTableDefaultValue(const char *algorithm, int i, int j, int *ec)
{ const Table *t = table_at(algorithm, i, j, ec); return t ? t->defaultValue : ""; }

int TNM_NumTableNotes(const char *algorithm, int i, int j, int *ec)
{ const Table *t = table_at(algorithm, i, j, ec); return t ? num_notes(t) : 0; }

const char *TNM_GetTableNote(const char *algorithm, int i, int j, int k, int *ec)
{
    const Table *t = table_at(algorithm, i, j, ec);
    if (t == NULL) return "";
    if (k < 0 || k >= num_notes(t)) { *ec = INVALID_INDEX; return ""; }
    return t->notes[k];
}

int TNM_NumTableRows(const char *algorithm, int i, int j, int *ec)
{ const Table *t = table_at(algorithm, i, j, ec); return t ? num_rows(t) : 0; }

int TNM_NumTableColumns(const char *algorithm, int i, int j, int *ec)
{ const Table *t = table_at(algorithm, i, j, ec); return t ? 2 : 0; }

static int column_ok(const Table *t, int k, int *ec)
{
    if (t == NULL) return 0;
    if (k < 0 || k > 1) { *ec = INVALID_INDEX; return 0; }
    return 1;
}

const char *TNM_GetTableColumnTitle(const char *algorithm, int i, int j, int k, int *ec)
{ const Table *t = table_at(algorithm, i, j, ec); return column_ok(t, k, ec) ? t->columns[k] : ""; }

int TNM_IsTableColumnDescription(const char *algorithm, int i, int j, int k, int *ec)
{ const Table *t = table_at(algorithm, i, j, ec); return column_ok(t, k, ec) && k == 1; }

int TNM_GetTableColumnDataItem(const char *algorithm, int i, int j, int k, int *ec)
{ const Table *t = table_at(algorithm, i, j, ec); return column_ok(t, k, ec) ? (k == 0 ? t->item : NONE) : 0; }

const char *TNM_GetTableCode(const char *algorithm, int i, int j, int k, int l, int *ec)
{
    const Table *t = table_at(algorithm, i, j, ec);
    if (!column_ok(t, l, ec)) return "";
    if (k < 0 || k >= num_rows(t)) { *ec = INVALID_INDEX; return ""; }
    return t->rows[k][l];
}
