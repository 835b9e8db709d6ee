/*
 * Loads staging schemas for the "tnm" and "eod" algorithms from the native library behind
 * TNM8_Interop into managed objects, then answers lookups on them. TNM8_Stage's constructor calls
 * GetSchemas once per algorithm. GetSchemas walks the native counts by index to fill each Schema
 * with its SSDIs, required items and SchemaTables, and each table with notes, columns and a grid
 * of code strings. Later queries read only these two cached lists, picking one by the algorithm
 * string, while GetSchemaID and GetVersion call the native library directly.
 * SchemaTable.ValidateCode checks a code against a table's non-description cells, either as an
 * exact string or as a whole-number or decimal range.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Oncology;

public enum Algorithm { TNM, EOD };

/// <summary>
/// One staging schema as filled by GetSchemas. The three lists start empty, and the index accessors
/// return null or DataItem.NONE instead of throwing when an index is out of range.
/// </summary>
public class Schema
{
    public string ID;
    public string Title;
    public string ChapterNumber;

    public List<SchemaTable> Tables;

    public List<DataItem> SSDIs;

    public List<DataItem> RequiredDataItemsForStaging;

    public int NumTables()
    {
        return Tables.Count;
    }

    public int NumSSDIs()
    {
        return SSDIs.Count;
    }

    public int NumRequiredDataItemsForStaging()
    {
        return RequiredDataItemsForStaging.Count;
    }

    public Schema()
    {
        ID = "";
        Title = "";
        ChapterNumber = "";
        algorithm = Algorithm.TNM;
        Tables = new List<SchemaTable>();
        SSDIs = new List<DataItem>();
        RequiredDataItemsForStaging = new List<DataItem>();
    }

    /// <summary>
    /// Linear scan that returns the first table whose dataItem equals the argument, or null when
    /// none does. If two tables share one item, only the first is ever returned.
    /// </summary>
    public SchemaTable GetTableByDataItem(DataItem item)
    {
        foreach (SchemaTable table in Tables) 
        {
            if (table.dataItem == item) 
                return table;
        }

        return null;
    }

    public SchemaTable GetTable(int i)
    {
        if (i < 0 || i >= NumTables()) 
            return null;

        return Tables[i];
    }

    /// <summary>
    /// An out-of-range index gives DataItem.NONE, so a caller reading past NumSSDIs gets that
    /// sentinel rather than an exception.
    /// </summary>
    public DataItem GetSSDI(int i)
    {
        if (i < 0 || i >= NumSSDIs())
            return DataItem.NONE;

        return SSDIs[i];
    }

    public DataItem GetRequiredDataItemForStaging(int i)
    {
        if (i < 0 || i >= NumRequiredDataItemsForStaging())
            return DataItem.NONE;

        return RequiredDataItemsForStaging[i];
    }

    /// <summary>
    /// GetSchemas sets this from the algorithm string. For any string other than "eod" it keeps
    /// TNM, the constructor's value.
    /// </summary>
    public Algorithm algorithm;
}

/// <summary>
/// Lookup table for one data item. Data holds rows of code strings, one cell per column position
/// described in Columns, and isSSDI is set when the item is among the owning schema's SSDIs.
/// </summary>
public class SchemaTable
{
    public string Title;
    public DataItem dataItem;
    public bool isSSDI;
    public string DefaultValue;

    public List<SchemaTableColumn> Columns;

    public List<String> Notes;

    public List<List<String>> Data;

    public SchemaTable()
    {
        Title = "";
        dataItem = DataItem.NONE;
        isSSDI = false;
        DefaultValue = "";
        Columns = new List<SchemaTableColumn>();
        Notes = new List<string>();
        Data = new List<List<string>>();
    }

    public int NumNotes()
    {
        return Notes.Count;
    }

    public int NumRows()
    {
        return Data.Count;
    }

    public int NumColumns()
    {
        return Columns.Count;
    }

    public string GetColumnTitle(int i)
    {
        if (i < 0 || i >= NumColumns()) 
            return null;

        return Columns[i].Title;
    }

    public DataItem GetColumnDataItem(int i)
    {
        if (i < 0 || i >= NumColumns())
            return DataItem.NONE;

        return Columns[i].Item;
    }

    public bool IsColumnDescription(int i)
    {
        if (i < 0 || i >= NumColumns()) 
            return false;

        return Columns[i].IsDescription;
    }

    public string GetNote(int i)
    {
        if (i < 0 || i >= NumNotes()) 
            return null;

        return Notes[i];
    }

    /// <summary>
    /// A bad row or column gives an empty string, not null, so ValidateCode and the range parsers
    /// can compare and split the result without a null check. The column bound is checked against
    /// the row's own length because each row is a separate list.
    /// </summary>
    public string GetCode(int i, int j)
    {
        if (i < 0 || i >= Data.Count) 
        {
            return "";
        }

        List<string> row = Data[i];

        if (j < 0 || j >= row.Count)
        {
            return "";
        }

        return row[j];
    }

    /// <summary>
    /// True where the code equals a code in a column that is not a description, or lies inside a
    /// whole-number or decimal range that such a cell holds.
    /// </summary>
    public bool ValidateCode(String code)
    {
        // Every row and column is scanned, and the first hit returns true. Example: for a cell
        // "000-100" and code "050", the exact match fails, then IsCodeRange yields 0 and 100 and
        // the code parses to 50, so the result is true. NumberStyles.None rejects signs, spaces
        // and thousands separators, so "+50" never matches a whole-number range.
        for (int i = 0; i < NumRows(); i++)
        {
            for (int j = 0; j < NumColumns(); j++)
            {
                if (IsColumnDescription(j))
                    continue;

                if (GetCode(i, j) == code)
                    return true;

                int low, high, value;
                if (IsCodeRange(i, j, out low, out high) &&
                    int.TryParse(code, NumberStyles.None, CultureInfo.InvariantCulture, out value) &&
                    value >= low && value <= high)
                    return true;

                // Decimal ranges are tried after whole-number ones. A cell "0.1-99.9" fails
                // IsCodeRange because "0.1" is not a whole number, but it matches code "5" here,
                // since AllowDecimalPoint also parses a plain integer, giving 5.0.
                float floatLow, floatHigh, floatValue;
                if (IsCodeFloatRange(i, j, out floatLow, out floatHigh) &&
                    float.TryParse(code, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out floatValue) &&
                    floatValue >= floatLow && floatValue <= floatHigh)
                    return true;
            }
        }

        return false;
    }

    /// <summary>
    /// True where the code is a whole-number range such as "000-100"; otherwise low and high are 0.
    /// </summary>
    public bool IsCodeRange(int i, int j, out int low, out int high)
    {
        low = 0;
        high = 0;

        // Splitting on '-' means a cell with a negative end or more than one dash does not give
        // exactly two parts, so it is not read as a range.
        string[] ends = GetCode(i, j).Split('-');
        if (ends.Length == 2 &&
            int.TryParse(ends[0], NumberStyles.None, CultureInfo.InvariantCulture, out low) &&
            int.TryParse(ends[1], NumberStyles.None, CultureInfo.InvariantCulture, out high))
            return true;

        // TryParse may already have written low before the second end failed; for example "10-abc"
        // leaves low at 10. Both values are reset so that a false result always pairs with zeros.
        low = 0;
        high = 0;
        return false;
    }

    /// <summary>
    /// True where the code is a range whose ends have a decimal point, such as "0.1-99.9".
    /// </summary>
    public bool IsCodeFloatRange(int i, int j, out float low, out float high)
    {
        low = 0;
        high = 0;

        string[] ends = GetCode(i, j).Split('-');
        // Both ends must contain '.', so a whole-number range such as "000-100" is left to
        // IsCodeRange and never read as a decimal range here.
        if (ends.Length == 2 && ends[0].Contains('.') && ends[1].Contains('.') &&
            float.TryParse(ends[0], NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out low) &&
            float.TryParse(ends[1], NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out high))
            return true;

        // Reset for the same reason as in IsCodeRange: low may hold a parsed value when high
        // failed to parse.
        low = 0;
        high = 0;
        return false;
    }
};

/// <summary>
/// Metadata for one column position in SchemaTable.Data. ValidateCode skips columns marked
/// IsDescription.
/// </summary>
public class SchemaTableColumn
{
    public string Title;
    public DataItem Item;
    public bool IsDescription;

    public SchemaTableColumn()
    {
        Title = "";
        Item = DataItem.NONE;
        IsDescription = false;
    }
};

namespace TNM8_Staging
{
    /// <summary>
    /// Managed front end to the native staging library. Schema data is read once, in the
    /// constructor, and the schema lookups below use only the cached lists.
    /// </summary>
    public class TNM8_Stage
    {
        /// <summary>
        /// Both loads run synchronously here, so creating an instance makes a native call for every
        /// schema, table, note, column and cell.
        /// </summary>
        public TNM8_Stage()
        {
            // populate the master schema lists for each algorithm
            GetSchemas("tnm", ref tnmSchemaList);
            GetSchemas("eod", ref eodSchemaList);
        }

        /// <summary>
        /// baseVersion is read from the native library's ANSI string pointer. libVersion is the
        /// file version of the assembly that contains this code.
        /// </summary>
        public void GetVersion(out string libVersion, out string baseVersion)
        {
            libVersion = "0.0.0.0";
            baseVersion = "0.0.0.0";

            // get the base libary version
            IntPtr p = TNM8_Interop.TNM_GetVersion();
            baseVersion = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(p);

            // get the assembly version
            libVersion = System.Diagnostics.FileVersionInfo.GetVersionInfo(
                System.Reflection.Assembly.GetExecutingAssembly().Location).FileVersion;
        }

        /// <summary>
        /// The raw strings go straight to the native call, with ec passed by reference. The status
        /// it writes is cast to ErrorCode, and the returned pointer is read as an ANSI string,
        /// without using the cached lists.
        /// </summary>
        public string GetSchemaID(
            String algorithm, String site, String hist, String behavior, String sex,
            String discriminator1, String discriminator2, out ErrorCode errorCode)
        {
            errorCode = ErrorCode.OK;
            int ec = 0;

            IntPtr p = TNM8_Interop.TNM_CalculateSchemaID(
                algorithm, site, hist, behavior, sex,
                discriminator1, discriminator2,
                ref ec);

            errorCode = (ErrorCode)ec;
            return System.Runtime.InteropServices.Marshal.PtrToStringAnsi(p);
        }

        /// <summary>
        /// Algorithm names are matched case-sensitively, so "TNM" or any other string counts zero
        /// schemas.
        /// </summary>
        public int NumSchemas(String algorithm)
        {
            if (algorithm == "tnm")
                return tnmSchemaList.Count;
            else if (algorithm == "eod")
                return eodSchemaList.Count;

            return 0;
        }

        /// <summary>
        /// Returns the first schema whose ID is exactly equal, or null for an unknown algorithm or
        /// ID.
        /// </summary>
        public Schema GetSchemaByID(String algorithm, String id)
        {
            List<Schema> schemaList = null;

            if (algorithm == "tnm")
                schemaList = tnmSchemaList;
            else if (algorithm == "eod")
                schemaList = eodSchemaList;
            else
                return null;

            foreach (Schema schema in schemaList)
            {
                if (schema.ID == id)
                    return schema;
            }

            return null;
        }

        public Schema GetSchema(String algorithm, int index)
        {
            List<Schema> schemaList = null;

            if (algorithm == "tnm")
                schemaList = tnmSchemaList;
            else if (algorithm == "eod")
                schemaList = eodSchemaList;
            else
                return null;

            if (index < 0 || index >= schemaList.Count)
                return null;

            return schemaList[index];
        }

        /// <summary>
        /// Returns a new list that copies the schema's SSDIs, so a caller can change it without
        /// altering the cached schema. The result is null when the schema is not found.
        /// </summary>
        public List<DataItem> GetSSDIs(String algorithm, String schemaID)
        {
            List<DataItem> ssdis = new List<DataItem>();

            Schema schema = GetSchemaByID(algorithm, schemaID);
            if (schema == null)
                return null;

            foreach (DataItem ssdi in schema.SSDIs)
                ssdis.Add(ssdi);

            return ssdis;
        }

        public List<DataItem> GetRequiredDataItemsForStaging(String algorithm, String schemaID)
        {
            List<DataItem> requiredItems = new List<DataItem>();

            // Only "tnm" is answered; any other algorithm, "eod" included, returns null before the
            // schema lookup.
            if (algorithm != "tnm")
                return null;

            Schema schema = GetSchemaByID(algorithm, schemaID);
            if (schema == null)
                return null;
            
            foreach (DataItem requiredItem in schema.RequiredDataItemsForStaging)
                requiredItems.Add(requiredItem);

            return requiredItems;
        }

        /// <summary>
        /// Same first-match search as Schema.GetTableByDataItem. The schema must not be null,
        /// because its Tables list is read directly.
        /// </summary>
        public SchemaTable GetTableByDataItem(ref Schema schema, DataItem dataItem)
        {
            foreach (SchemaTable table in schema.Tables) 
            {
                if (table.dataItem == dataItem) 
                    return table;
            }

            return null;
        }

        public SchemaTable GetTableByDataItem(String algorithm, String schemaID, DataItem dataItem)
        {
            List<Schema> schemaList = null;

            if (algorithm == "tnm")
                schemaList = tnmSchemaList;
            else if (algorithm == "eod")
                schemaList = eodSchemaList;
            else
                return null;

            foreach (Schema schema in schemaList)
            {
                if (schema.ID == schemaID)
                {
                    // A foreach iteration variable cannot be passed by ref, so it is copied into a
                    // local first.
                    Schema found = schema;
                    return GetTableByDataItem(ref found, dataItem);
                }
            }

            return null;
        }

        public bool ValidateCode(ref SchemaTable table, String code)
        {
            if (table == null) 
                return false;

            return table.ValidateCode(code);
        }

        public bool IsCodeRange(ref SchemaTable table, int i, int j, out int low, out int high)
        {
            // Out parameters must be assigned before the early return for a null table, so both
            // start at 0.
            low = 0;
            high = 0;
            if (table == null) 
                return false;

            return table.IsCodeRange(i, j, out low, out high);
        }

        public bool IsCodeFloatRange(ref SchemaTable table, int i, int j, out float low, out float high)
        {
            low = 0;
            high = 0;
            if (table == null) 
                return false;

            return table.IsCodeFloatRange(i, j, out low, out high);
        }

        /// <summary>
        /// Initialized at declaration, so the lists already exist when the constructor body calls
        /// GetSchemas to clear and fill them.
        /// </summary>
        List<Schema> tnmSchemaList = new List<Schema>();
        List<Schema> eodSchemaList = new List<Schema>();

        private void GetSchemas(String algorithm, ref List<Schema> masterList)
        {
            // Clearing first keeps a repeated load from appending duplicate schemas.
            masterList.Clear();

            int ec = 0;
            // Schemas, tables, notes, rows, columns and cells are all addressed by indices bounded
            // by these native counts. Each call also writes its status into ec.
            int n = TNM8_Interop.TNM_NumSchemas(algorithm);

            for (int i = 0; i < n; i++)
            {
                Schema schema = new Schema();

                // The string is mapped to the enum here; an unrecognized string keeps the
                // constructor's TNM value.
                if (algorithm == "tnm")
                    schema.algorithm = Algorithm.TNM;
                else if (algorithm == "eod")
                    schema.algorithm = Algorithm.EOD;

                IntPtr p = TNM8_Interop.TNM_GetSchemaID(algorithm, i, ref ec);
                schema.ID = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(p);

                p = TNM8_Interop.TNM_GetSchemaTitle(algorithm, i, ref ec);
                schema.Title = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(p);

                p = TNM8_Interop.TNM_GetSchemaChapterNumber(algorithm, i, ref ec);
                schema.ChapterNumber = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(p);

                int numSSDIs = TNM8_Interop.TNM_GetNumSSDIs(algorithm, i, ref ec);

                // SSDIs
                for (int j = 0; j < numSSDIs; j++)
                {
                    int ssdi = TNM8_Interop.TNM_GetSSDI(algorithm, i, j, ref ec);

                    schema.SSDIs.Add((DataItem)ssdi);
                }

                // required staging information
                int numRequiredDataItems = TNM8_Interop.TNM_GetNumRequiredDataItemsForTNMStaging(algorithm, i, ref ec);

                for (int j = 0; j < numRequiredDataItems; j++)
                {
                    int requiredDataItem = TNM8_Interop.TNM_GetRequiredDataItemForTNMStaging(algorithm, i, j, ref ec);

                    schema.RequiredDataItemsForStaging.Add((DataItem)requiredDataItem);
                }

                // tables
                int numTables = TNM8_Interop.TNM_GetNumSchemaTables(algorithm, i, ref ec);

                for (int j = 0; j < numTables; j++)
                {
                    SchemaTable table = new SchemaTable();

                    p = TNM8_Interop.TNM_GetTableTitle(algorithm, i, j, ref ec);
                    table.Title = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(p);
                    table.dataItem = (DataItem)TNM8_Interop.TNM_GetTableDataItem(algorithm, i, j, ref ec);

                    p = TNM8_Interop.TNM_GetTableDefaultValue(algorithm, i, j, ref ec);
                    table.DefaultValue = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(p);

                    // SSDIs are loaded before the tables, so this membership check sees the
                    // schema's full SSDI list. Loading them later would leave every isSSDI false.
                    if (schema.SSDIs.Contains(table.dataItem))
                        table.isSSDI = true;

                    int numNotes = TNM8_Interop.TNM_NumTableNotes(algorithm, i, j, ref ec);

                    // notes
                    for (int k = 0; k < numNotes; k++)
                    {
                        p = TNM8_Interop.TNM_GetTableNote(algorithm, i, j, k, ref ec);

                        table.Notes.Add(System.Runtime.InteropServices.Marshal.PtrToStringAnsi(p));
                    }

                    // columns
                    int numRows = TNM8_Interop.TNM_NumTableRows(algorithm, i, j, ref ec);
                    int numCols = TNM8_Interop.TNM_NumTableColumns(algorithm, i, j, ref ec);

                    for (int k = 0; k < numCols; k++)
                    {
                        SchemaTableColumn column = new SchemaTableColumn();

                        p = TNM8_Interop.TNM_GetTableColumnTitle(algorithm, i, j, k, ref ec);
                        column.Title = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(p);

                        column.IsDescription = TNM8_Interop.TNM_IsTableColumnDescription(algorithm, i, j, k, ref ec);
                        column.Item = (DataItem)TNM8_Interop.TNM_GetTableColumnDataItem(algorithm, i, j, k, ref ec);

                        table.Columns.Add(column);
                    }

                    // data rows
                    for (int k = 0; k < numRows; k++)
                    {
                        List<String> row = new List<String>();

                        for (int l = 0; l < numCols; l++)
                        {
                            // Cells are fetched by row k and then column l, so Data is row-major,
                            // and GetCode(i, j) reads it as Data[i][j].
                            p = TNM8_Interop.TNM_GetTableCode(algorithm, i, j, k, l, ref ec);
                            row.Add(System.Runtime.InteropServices.Marshal.PtrToStringAnsi(p));
                        }

                        table.Data.Add(row);
                    }

                    schema.Tables.Add(table);
                }

                masterList.Add(schema);
            }
        }
    }
}
