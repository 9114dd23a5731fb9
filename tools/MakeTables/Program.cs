// Makes the resource table file the game reads (ResTableContainer.ResRoot, written by MyPBFileHelper.WritePbFile
// with encoding on, as ResourceManager.LoadResTable reads it) from readable CSV tables: one file per table, the
// first line names the columns, the first column is the row key. A JSON file {"type": class, "obj": fields} beside
// them is written as the table file of its own name (firstBattle.json → firstBattle.res, LoadResTable<FirstBattleInfo>).
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;

public static class MakeTables
{
    public static int Main(string[] args)
    {
        string from = args.Length > 0 ? args[0] : "Assets/Tables";
        string to = args.Length > 1 ? args[1] : "Assets/LocalResource.bundle/ResTable/resRoot.res";
        Directory.CreateDirectory(Path.GetDirectoryName(to));
        ResTableContainer.ResRoot root = new ResTableContainer.ResRoot();
        string[] files = Directory.GetFiles(from, "*.csv");
        System.Array.Sort(files, System.StringComparer.Ordinal);
        foreach (string file in files)
        {
            root.tableNames.Add(Path.GetFileNameWithoutExtension(file));
            root.tableFile.Add(Table(File.ReadAllText(file, Encoding.UTF8)));
        }
        MyPBFileHelper.WritePbFile(root, to, true);
        System.Console.WriteLine(to + ": " + root.tableNames.Count + " tables");
        foreach (string file in Directory.GetFiles(from, "*.json"))
        {
            string res = Path.Combine(Path.GetDirectoryName(to), Path.GetFileNameWithoutExtension(file) + ".res");
            object obj = Object(File.ReadAllText(file, Encoding.UTF8));
            typeof(MyPBFileHelper).GetMethod("WritePbFile").MakeGenericMethod(obj.GetType()).Invoke(null, new object[] { obj, res, true });
            System.Console.WriteLine(res);
        }
        return 0;
    }

    /// <summary>The object of a JSON file: its class by name in the game's assembly, its public fields.</summary>
    static object Object(string json)
    {
        using (JsonDocument doc = JsonDocument.Parse(json))
        {
            System.Type type = typeof(ResTableContainer).Assembly.GetType(doc.RootElement.GetProperty("type").GetString());
            return doc.RootElement.GetProperty("obj").Deserialize(type, new JsonSerializerOptions { IncludeFields = true });
        }
    }

    /// <summary>One CSV table, column by column.</summary>
    public static ResTableContainer.ResFile Table(string csv)
    {
        List<List<string>> rows = new List<List<string>>();
        foreach (string line in csv.Replace("\r", "").Split('\n'))
            if (line.Length > 0) rows.Add(Split(line));
        ResTableContainer.ResFile table = new ResTableContainer.ResFile();
        for (int c = 0; c < rows[0].Count; c++)
        {
            ResTableContainer.ResItem column = new ResTableContainer.ResItem();
            column.name = rows[0][c];
            for (int r = 1; r < rows.Count; r++) column.values.Add(c < rows[r].Count ? rows[r][c] : "");
            table.items.Add(column);
        }
        return table;
    }

    /// <summary>Commas split fields; a field in double quotes may hold commas and "" for a quote.</summary>
    static List<string> Split(string line)
    {
        List<string> fields = new List<string>();
        StringBuilder field = new StringBuilder();
        bool quoted = false;
        for (int i = 0; i < line.Length; i++)
        {
            char ch = line[i];
            if (quoted && ch == '"' && i + 1 < line.Length && line[i + 1] == '"') { field.Append('"'); i++; }
            else if (ch == '"') quoted = !quoted;
            else if (ch == ',' && !quoted) { fields.Add(field.ToString()); field.Clear(); }
            else field.Append(ch);
        }
        fields.Add(field.ToString());
        return fields;
    }
}
