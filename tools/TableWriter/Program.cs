// Writes the game's encrypted data tables: for each table, reads <dir>/<table>.json and writes
// <dir>/<table>.bytes with the project's own AESTools.EncodeByAES over the UTF-8 text.
// Usage, from the repository root: dotnet run --project tools/TableWriter -- [dir]  (default src/Resources/json)
using System;
using System.IO;
using System.Text;
using TelnoVio;

string dir = args.Length > 0 ? args[0] : Path.Combine("src", "Resources", "json");
foreach (string table in new[] { "item", "string", "dialogue", "stage", "mission", "effects" })
{
    using (MemoryStream source = new MemoryStream(Encoding.UTF8.GetBytes(File.ReadAllText(Path.Combine(dir, table + ".json")))))
    using (FileStream output = File.Create(Path.Combine(dir, table + ".bytes")))
    {
        AESTools.EncodeByAES(output, source);
    }
    Console.WriteLine("wrote " + Path.Combine(dir, table + ".bytes"));
}
