/*
 * Takes eight command-line values, prints the library and native versions and the schema count for
 * each algorithm, and asks the library to choose a schema ID. It then lists that schema's title,
 * its data items and each table with its notes, column headers and code grid, and checks the last
 * argument against the first table. Exit code 1 means wrong usage, 2 a failed schema choice and 0
 * success.
 */
using System;
using TNM8_Staging;

// Chooses a schema for one tumour and prints it, as a caller of the library would.
// Arguments: algorithm site histology behavior sex discriminator1 discriminator2 code
if (args.Length != 8)
{
    Console.WriteLine("usage: algorithm site histology behavior sex discriminator1 discriminator2 code");
    return 1;
}

TNM8_Stage stage = new TNM8_Stage();

stage.GetVersion(out string libVersion, out string baseVersion);
Console.WriteLine($"library {libVersion}, native {baseVersion}");
Console.WriteLine($"schemas: tnm {stage.NumSchemas("tnm")}, eod {stage.NumSchemas("eod")}");

string algorithm = args[0];
string id = stage.GetSchemaID(algorithm, args[1], args[2], args[3], args[4], args[5], args[6], out ErrorCode errorCode);
Console.WriteLine($"schema ID '{id}', {errorCode}");
// Any code other than OK comes with an empty ID, which the lookups below cannot use, so the run
// stops here.
if (errorCode != ErrorCode.OK)
    return 2;

Schema schema = stage.GetSchemaByID(algorithm, id);
Console.WriteLine($"{schema.Title}, chapter {schema.ChapterNumber}");
Console.WriteLine("SSDIs: " + string.Join(", ", stage.GetSSDIs(algorithm, id)));
// The required list comes back null for some schemas, such as eod ones, so an empty list keeps
// string.Join working.
Console.WriteLine("required for staging: " + string.Join(", ", stage.GetRequiredDataItemsForStaging(algorithm, id) ?? new()));

for (int t = 0; t < schema.NumTables(); t++)
{
    SchemaTable table = schema.GetTable(t);
    Console.WriteLine($"\n{table.Title} ({table.dataItem}, isSSDI {table.isSSDI}, default '{table.DefaultValue}')");
    for (int n = 0; n < table.NumNotes(); n++)
        Console.WriteLine("  " + table.GetNote(n));
    for (int c = 0; c < table.NumColumns(); c++)
        Console.Write($"  [{table.GetColumnTitle(c)}{(table.IsColumnDescription(c) ? ", description" : "")}]");
    Console.WriteLine();
    for (int r = 0; r < table.NumRows(); r++)
    {
        for (int c = 0; c < table.NumColumns(); c++)
            Console.Write("  " + table.GetCode(r, c));
        Console.WriteLine();
    }
}

// GetTable gives null past the last table, hence the ?. when printing; ValidateCode returns false
// for a null table.
SchemaTable first = schema.GetTable(0);
Console.WriteLine($"\ncode '{args[7]}' valid for {first?.Title}: {stage.ValidateCode(ref first, args[7])}");
return 0;
