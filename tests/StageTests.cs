/*
 * Checks TNM8_Stage against fixed data: breast and lung under tnm, nasopharynx and
 * pharyngeal_tonsil under eod. The tests cover schema choice, listing and lookup, data item lists,
 * table reads, code validation and range parsing. Misses return null, an empty string or
 * DataItem.NONE rather than throwing, and the tests pin which one each call gives.
 */
using System.Collections.Generic;
using TNM8_Staging;
using Xunit;

// Each job of TNM8_Stage, run through the stand-in native library in stubs/.
public class StageTests
{
    /// <summary>
    /// xUnit builds a new StageTests instance for each test, so every test gets its own TNM8_Stage
    /// and none relies on state left by another.
    /// </summary>
    readonly TNM8_Stage stage = new TNM8_Stage();

    [Fact]
    public void LoadsEverySchemaWithItsTables()
    {
        // Index 0 under tnm is breast, and a schema's Algorithm value matches the algorithm string
        // it was fetched with, as the eod check shows.
        Schema breast = stage.GetSchema("tnm", 0);
        Assert.Equal(("breast", "Breast", "48", Algorithm.TNM), (breast.ID, breast.Title, breast.ChapterNumber, breast.algorithm));
        Assert.Equal(2, breast.NumTables());

        SchemaTable ki67 = breast.GetTable(0);
        Assert.Equal(("Ki-67 (MIB-1)", DataItem.KI67, "XXX.9", true), (ki67.Title, ki67.dataItem, ki67.DefaultValue, ki67.isSSDI));
        Assert.False(breast.GetTable(1).isSSDI);
        Assert.Equal(Algorithm.EOD, stage.GetSchema("eod", 1).algorithm);
    }

    [Fact]
    public void GivesBothVersions()
    {
        stage.GetVersion(out string libVersion, out string baseVersion);
        Assert.Equal("1.0.0.0", libVersion);
        Assert.Equal("TNM8 stand-in 1.0", baseVersion);
    }

    [Fact]
    public void ChoosesTheSchemaForATumour()
    {
        Assert.Equal("lung", stage.GetSchemaID("tnm", "C341", "8140", "3", "1", "", "", out ErrorCode errorCode));
        Assert.Equal(ErrorCode.OK, errorCode);
    }

    [Fact]
    public void ChoosesBetweenSchemasByDiscriminator1()
    {
        // Site C111 lies in both eod schemas, so discriminator1 decides: "1" gives nasopharynx and
        // "2" gives pharyngeal_tonsil.
        Assert.Equal("nasopharynx", stage.GetSchemaID("eod", "C111", "8000", "3", "1", "1", "", out ErrorCode first));
        Assert.Equal("pharyngeal_tonsil", stage.GetSchemaID("eod", "C111", "8000", "3", "1", "2", "", out ErrorCode second));
        Assert.Equal((ErrorCode.OK, ErrorCode.OK), (first, second));
        // only one schema holds C110, so no discriminator is needed there
        Assert.Equal("nasopharynx", stage.GetSchemaID("eod", "C110", "8000", "3", "1", "", "", out _));
    }

    /// <summary>
    /// Each tnm row changes one value of C504, 8500, 3, 2: an unknown algorithm, a site without its
    /// letter, a five-digit histology, a non-numeric behavior, an empty sex, then a site and a
    /// histology that no tnm schema covers. The eod rows leave discriminator1 empty, then give 7.
    /// </summary>
    [Theory]
    [InlineData("abc", "C504", "8500", "3", "2", "", ErrorCode.INVALID_ALGORITHM)]
    [InlineData("tnm", "504", "8500", "3", "2", "", ErrorCode.INVALID_SITE)]
    [InlineData("tnm", "C504", "85000", "3", "2", "", ErrorCode.INVALID_HIST)]
    [InlineData("tnm", "C504", "8500", "x", "2", "", ErrorCode.INVALID_BEHAVIOR)]
    [InlineData("tnm", "C504", "8500", "3", "", "", ErrorCode.INVALID_SEX)]
    [InlineData("tnm", "C180", "8500", "3", "2", "", ErrorCode.SCHEMA_NOT_APPLICABLE)]
    [InlineData("tnm", "C504", "9700", "3", "2", "", ErrorCode.SCHEMA_NOT_APPLICABLE)]
    [InlineData("eod", "C111", "8000", "3", "2", "", ErrorCode.SCHEMA_DISCRIMINATOR_REQUIRED)]
    [InlineData("eod", "C111", "8000", "3", "2", "7", ErrorCode.INVALID_SCHEMA_DISCRIMINATOR1)]
    public void RefusesWhatFitsNoSchema(string algorithm, string site, string hist, string behavior, string sex, string discriminator1, ErrorCode expected)
    {
        // Every failure yields an empty ID, not null, so callers must check errorCode rather than
        // the string.
        Assert.Equal("", stage.GetSchemaID(algorithm, site, hist, behavior, sex, discriminator1, "", out ErrorCode errorCode));
        Assert.Equal(expected, errorCode);
    }

    [Fact]
    public void ListsSchemas()
    {
        // "TNM" counts 0 schemas while "tnm" counts 2, so algorithm names match case-sensitively.
        Assert.Equal((2, 2, 0), (stage.NumSchemas("tnm"), stage.NumSchemas("eod"), stage.NumSchemas("TNM")));
        Assert.Equal("pharyngeal_tonsil", stage.GetSchema("eod", 1).ID);
        Assert.Null(stage.GetSchema("eod", 2));
        Assert.Null(stage.GetSchema("eod", -1));
        Assert.Null(stage.GetSchema("abc", 0));
    }

    [Fact]
    public void FindsASchemaByID()
    {
        Assert.Equal("Lung", stage.GetSchemaByID("tnm", "lung").Title);
        // IDs are found only within the given algorithm: lung exists under tnm, not under eod.
        Assert.Null(stage.GetSchemaByID("eod", "lung"));
        Assert.Null(stage.GetSchemaByID("abc", "lung"));
    }

    [Fact]
    public void GivesTheSiteSpecificDataItems()
    {
        Assert.Equal(new List<DataItem> { DataItem.ER, DataItem.KI67 }, stage.GetSSDIs("tnm", "breast"));
        // Nasopharynx has one SSDI, so index 1 is past the end and gives DataItem.NONE instead of
        // throwing.
        Assert.Equal(DataItem.DISCRIMINATOR_1, stage.GetSchemaByID("eod", "nasopharynx").GetSSDI(0));
        Assert.Equal(DataItem.NONE, stage.GetSchemaByID("eod", "nasopharynx").GetSSDI(1));
        Assert.Null(stage.GetSSDIs("tnm", "nasopharynx"));
    }

    [Fact]
    public void GivesTheItemsRequiredForStaging()
    {
        Assert.Equal(new List<DataItem> { DataItem.CLINICAL_T, DataItem.CLINICAL_N, DataItem.CLINICAL_M }, stage.GetRequiredDataItemsForStaging("tnm", "lung"));
        Assert.Equal(DataItem.ER, stage.GetSchemaByID("tnm", "breast").GetRequiredDataItemForStaging(3));
        Assert.Null(stage.GetRequiredDataItemsForStaging("eod", "nasopharynx"));
        Assert.Null(stage.GetRequiredDataItemsForStaging("tnm", "unknown"));
    }

    [Fact]
    public void FindsATableByItsDataItem()
    {
        Schema lung = stage.GetSchemaByID("tnm", "lung");
        Assert.Equal("Separate Tumor Nodules", stage.GetTableByDataItem("tnm", "lung", DataItem.SEPARATE_TUMOR_NODULES).Title);
        // Assert.Same shows that all three lookups return the very SchemaTable object the schema
        // holds, not a new copy per call.
        Assert.Same(lung.GetTable(1), stage.GetTableByDataItem(ref lung, DataItem.CLINICAL_T));
        Assert.Same(lung.GetTable(1), lung.GetTableByDataItem(DataItem.CLINICAL_T));
        Assert.Null(stage.GetTableByDataItem("tnm", "lung", DataItem.KI67));
        Assert.Null(stage.GetTableByDataItem("tnm", "unknown", DataItem.CLINICAL_T));
        Assert.Null(lung.GetTable(2));
    }

    [Fact]
    public void ReadsATable()
    {
        SchemaTable table = stage.GetTableByDataItem("eod", "nasopharynx", DataItem.EOD_PRIMARY_TUMOR);
        // The table has four code rows, a code column and a description column, and no notes; the
        // note checked below belongs to table 0 of the same schema.
        Assert.Equal((4, 2, 0), (table.NumRows(), table.NumColumns(), table.NumNotes()));
        Assert.Equal(("Code", DataItem.EOD_PRIMARY_TUMOR, false), (table.GetColumnTitle(0), table.GetColumnDataItem(0), table.IsColumnDescription(0)));
        Assert.Equal(("Description", DataItem.NONE, true), (table.GetColumnTitle(1), table.GetColumnDataItem(1), table.IsColumnDescription(1)));
        Assert.Equal(("700", "Distant spread"), (table.GetCode(2, 0), table.GetCode(2, 1)));
        Assert.Equal("Note 1: Needed for site C111 only.", stage.GetSchemaByID("eod", "nasopharynx").GetTable(0).GetNote(0));
        // Row 4 is past rows 0 to 3, so GetCode gives an empty string, while GetColumnTitle and
        // GetNote give null when out of range; callers must test for both.
        Assert.Equal(("", null, null), (table.GetCode(4, 0), table.GetColumnTitle(2), table.GetNote(0)));
    }

    [Fact]
    public void ValidatesACodeAgainstTheTable()
    {
        SchemaTable ki67 = stage.GetTableByDataItem("tnm", "breast", DataItem.KI67);
        // KI67 accepts a whole number from 0 to 100, a decimal from 0.1 to 99.9 or an exact code
        // such as XXX.9. "150" and "100.5" fall outside those ranges, text matching no code is
        // refused, and empty input or a null table gives false.
        Assert.True(stage.ValidateCode(ref ki67, "050"));
        Assert.True(stage.ValidateCode(ref ki67, "5.5"));
        Assert.True(stage.ValidateCode(ref ki67, "XXX.9"));
        Assert.False(stage.ValidateCode(ref ki67, "150"));
        Assert.False(stage.ValidateCode(ref ki67, "100.5"));
        Assert.False(stage.ValidateCode(ref ki67, "Not documented"));
        Assert.False(stage.ValidateCode(ref ki67, ""));
        SchemaTable none = null;
        Assert.False(stage.ValidateCode(ref none, "050"));
    }

    [Fact]
    public void ReadsTheEndsOfCodeRanges()
    {
        SchemaTable ki67 = stage.GetTableByDataItem("tnm", "breast", DataItem.KI67);
        // The two ints pick a cell: (0,0) holds the whole-number range 0 to 100 and (1,0) the
        // decimal range 0.1 to 99.9.
        Assert.True(stage.IsCodeRange(ref ki67, 0, 0, out int low, out int high));
        Assert.Equal((0, 100), (low, high));
        Assert.True(stage.IsCodeFloatRange(ref ki67, 1, 0, out float floatLow, out float floatHigh));
        Assert.Equal((0.1f, 99.9f), (floatLow, floatHigh));

        // a decimal range is no whole-number range, and the reverse; nor is a plain code or text
        Assert.False(stage.IsCodeRange(ref ki67, 1, 0, out low, out high));
        Assert.False(stage.IsCodeFloatRange(ref ki67, 0, 0, out floatLow, out floatHigh));
        Assert.False(stage.IsCodeRange(ref ki67, 2, 0, out low, out high));
        Assert.False(stage.IsCodeRange(ref ki67, 0, 1, out low, out high));
        Assert.False(stage.IsCodeRange(ref ki67, 3, 0, out low, out high));
        // Each failing call resets its outputs to zero: low and high come from the last call, and
        // floatLow and floatHigh from the one just after the comment.
        Assert.Equal((0, 0, 0f, 0f), (low, high, floatLow, floatHigh));
    }
}
