using System.Collections.Generic;

/// <summary>
/// Контейнер данных, готовый к разбору
/// </summary>
public class DataBlock
{
    /// <summary>
    /// Null marks "no value": the As* readers then return their default instead of parsing.
    /// </summary>
    string m_data = null;

    List<DataBlock> m_blocks = new List<DataBlock>();
    Dictionary<string, DataBlock> m_map = new Dictionary<string, DataBlock>();

    public DataBlock(string data, string block = null)
    {
        // Children are parsed before the own value is set; Read adds into this instance, so the
        // block text becomes its children.
        if (block != null) Read(block);
        m_data = data;
    }

    //
    // ДЛЯ РАЗБОРА ДАННЫХ
    //

    static DataBlock defdata = new DataBlock(null);

    //
    // получить дочерний контейнер по имени
    //
    public DataBlock this[string key]
    {
        get
        {
            return (m_map.ContainsKey(key)) ? m_map[key] : defdata;
        }
    }

    //
    // получить дочерний контейнер по индексу
    //
    public DataBlock this[int index]
    {
        get
        {
            return (index >= 0 && index < m_blocks.Count) ? m_blocks[index] : defdata;
        }
    }

    //
    // количество дочерних контейнеров
    //
    public int Count { get { return m_blocks.Count; } }

    //
    // существует ли дочерний контейнер с таким именем
    //
    public bool HasKey(string key)
    {
        return m_map.ContainsKey(key);
    }

    //
    // получить строковые данные этого контейнера
    //
    public string AsString(string def = "")
    {
        return (m_data == null) ? def : m_data;
    }

    //
    // получить целочисленные данные этого контейнера
    //
    public int AsInt(int def = 0)
    {
        // Parsing through decimal lets text like "3.7" convert; the cast then truncates toward
        // zero, giving 3.
        return (m_data == null) ? def : (int)System.Convert.ToDecimal(m_data, System.Globalization.CultureInfo.InvariantCulture);
    }

    //
    // получить дробные данные этого контейнера
    //
    public float AsFloat(float def = 0)
    {
        return (m_data == null) ? def : System.Convert.ToSingle(System.Convert.ToDouble(m_data, System.Globalization.CultureInfo.InvariantCulture));
    }

    //
    // ДЛЯ СБОРА ДАННЫХ
    //

    public DataBlock Add(DataBlock db)
    {
        m_blocks.Add(db);
        // The child's own value is its key; a duplicate name overwrites the map entry, while the
        // list keeps both, so index and name lookups can differ.
        m_map[db.AsString(string.Empty)] = m_blocks[m_blocks.Count - 1];
        return m_blocks[m_blocks.Count - 1];
    }

    public DataBlock Add(params string[] data)
    {
        DataBlock cur_data = null;
        // Each name becomes a sibling child; only the last one is returned, or null when no names
        // are given.
        foreach (string name in data) cur_data = Add(new DataBlock(name));
        return cur_data;
    }

    //
    // ДЛЯ ЧТЕНИЯ-ЗАПИСИ
    //

    //
    // разобрать данные и добавить результаты в текущий контейнер
    //
    void Read(string intext)
    {
        var reader = new TextParse(intext, "\r\n\t ");
        while (true)
        {
            reader.SkipChars();
            if (reader.IsEnd()) break;
            // Braces are added to the stop set so a name written directly against "{" ends there.
            var name = reader.GetWordOrText(reader.GetSkipChars() + "{}");
            // GetBlock returns null when no "{" follows, giving a child with no children of its
            // own.
            var data = reader.GetBlock('{', '}');
            Add(new DataBlock(name, data));
        }
    }
};
