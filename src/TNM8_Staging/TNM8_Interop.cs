/*
 * Declares the raw entry points of the native staging library: its version, schema choice from
 * tumour values, and indexed reads of each schema's titles, data items, tables, notes, columns and
 * codes. Counts and items come in pairs: a Num call gives how many entries exist, and the matching
 * Get call takes one more int index to pick one. Every call except the version and schema-count
 * ones also reports through ec.
 */
using System;
using System.Runtime.InteropServices;

namespace Oncology
{
    /// <summary>
    /// Calls into the native staging library (libTNM8). Strings come back as pointers to memory the
    /// library keeps, read with PtrToStringAnsi; ec receives an ErrorCode value.
    /// </summary>
    public static class TNM8_Interop
    {
        /// <summary>
        /// DllImport resolves this bare name by platform convention, such as TNM8.dll on Windows or
        /// libTNM8.so on Linux, so the native file must sit where the loader searches.
        /// </summary>
        const string Lib = "TNM8";

        [DllImport(Lib)] public static extern IntPtr TNM_GetVersion();

        [DllImport(Lib)] public static extern IntPtr TNM_CalculateSchemaID(
            string algorithm, string site, string hist, string behavior, string sex,
            string discriminator1, string discriminator2, ref int ec);

        /// <summary>
        /// This call has no ec, so an unknown algorithm can only show up in the returned count, as
        /// 0 in the tests.
        /// </summary>
        [DllImport(Lib)] public static extern int TNM_NumSchemas(string algorithm);
        [DllImport(Lib)] public static extern IntPtr TNM_GetSchemaID(string algorithm, int i, ref int ec);
        [DllImport(Lib)] public static extern IntPtr TNM_GetSchemaTitle(string algorithm, int i, ref int ec);
        [DllImport(Lib)] public static extern IntPtr TNM_GetSchemaChapterNumber(string algorithm, int i, ref int ec);

        [DllImport(Lib)] public static extern int TNM_GetNumSSDIs(string algorithm, int i, ref int ec);
        [DllImport(Lib)] public static extern int TNM_GetSSDI(string algorithm, int i, int j, ref int ec);
        [DllImport(Lib)] public static extern int TNM_GetNumRequiredDataItemsForTNMStaging(string algorithm, int i, ref int ec);
        [DllImport(Lib)] public static extern int TNM_GetRequiredDataItemForTNMStaging(string algorithm, int i, int j, ref int ec);

        [DllImport(Lib)] public static extern int TNM_GetNumSchemaTables(string algorithm, int i, ref int ec);
        [DllImport(Lib)] public static extern IntPtr TNM_GetTableTitle(string algorithm, int i, int j, ref int ec);
        [DllImport(Lib)] public static extern int TNM_GetTableDataItem(string algorithm, int i, int j, ref int ec);
        [DllImport(Lib)] public static extern IntPtr TNM_GetTableDefaultValue(string algorithm, int i, int j, ref int ec);
        [DllImport(Lib)] public static extern int TNM_NumTableNotes(string algorithm, int i, int j, ref int ec);
        [DllImport(Lib)] public static extern IntPtr TNM_GetTableNote(string algorithm, int i, int j, int k, ref int ec);
        [DllImport(Lib)] public static extern int TNM_NumTableRows(string algorithm, int i, int j, ref int ec);
        [DllImport(Lib)] public static extern int TNM_NumTableColumns(string algorithm, int i, int j, ref int ec);

        [DllImport(Lib)] public static extern IntPtr TNM_GetTableColumnTitle(string algorithm, int i, int j, int k, ref int ec);
        /// <summary>
        /// Default marshalling reads a bool return as a 4-byte value and takes any nonzero value as
        /// true, so the native side must return a full int here.
        /// </summary>
        [DllImport(Lib)] public static extern bool TNM_IsTableColumnDescription(string algorithm, int i, int j, int k, ref int ec);
        [DllImport(Lib)] public static extern int TNM_GetTableColumnDataItem(string algorithm, int i, int j, int k, ref int ec);
        [DllImport(Lib)] public static extern IntPtr TNM_GetTableCode(string algorithm, int i, int j, int k, int l, ref int ec);
    }
}
