/// <summary>
/// Разбор текста. Превращает заранее определённый текст в последовательность слов и фраз.
/// </summary>
public class TextParse
{
    int pos;
    string text;
    string m_skipChars = "";

    public TextParse(string readtext, string skipchars = "")
    {
        pos = 0;
        text = readtext;
        m_skipChars = skipchars;
    }

    //
    // достигнут ли конец текста
    //
    public bool IsEnd(int add = 0)
    {
        // With add = 1 this asks whether a character exists after the current one.
        return (pos + add < text.Length) ? false : true;
    }

    //
    // проверить, не совпадает ли текущий знак с символом-образцом
    //
    public bool IsChar(char c)
    {
        if (IsEnd()) return false;
        return text[pos] == c;
    }

    //
    // получить список символов-разделителей
    //
    public string GetSkipChars()
    {
        return m_skipChars;
    }

    //
    // установить список символов-разделителей
    //
    public void SetSkipChars(string skips)
    {
        m_skipChars = skips;
    }

    //
    // проверить, является ли символ разделителем
    //
    public bool SkipChar(char c, string skipChars)
    {
        char d;
        //
        // проверить на разделители
        //
        var skip = skipChars;
        for (int i = 0; i < skip.Length; i++)
        {
            d = skip[i];
            if (c == d) return true;
        }
        return false;
    }

    //
    // пропустить все разделители
    //
    public void SkipChars(string skipChars)
    {
        while (!IsEnd())
        {
            var re = text[pos];
            // "//" starts a comment that runs until a newline or tab; that stop character is then
            // consumed by the pos++ below.
            if (re == '/' && (!IsEnd(1)) && text[pos + 1] == '/')
            {
                while (!IsEnd(0))
                {
                    if ((text[pos] == '\n') || (text[pos] == '\t')) break;
                    pos++;
                }
                if (IsEnd()) break;
            }
            else if (!SkipChar(re, skipChars))
                break;
            pos++;
        }
    }

    //
    // пропустить все разделители
    //
    public void SkipChars()
    {
        SkipChars(m_skipChars);
    }

    //
    // считать и запомнить следующую строку
    //
    public string GetWord(string skipChars)
    {
        int i = pos;
        //
        // пропустить все слова пока не встретится одно из заранее определённых символов
        //
        while (!IsEnd())
        {
            char c = text[pos];
            if (SkipChar(c, skipChars)) break;
            pos++;
        }
        // Returns an empty string when the current character is already a stop character.
        return text.Substring(i, pos - i);
    }

    //
    // считать и запомнить следующую строку
    //
    public string GetWord()
    {
        return GetWord(m_skipChars);
    }

    //
    // считать и запомнить следующую фразу
    //
    public string GetText(string skipChars)
    {
        //
        // найти открывающую двойную кавычку
        //
        int first = pos;
        // Callers must ensure the text is not at its end, or this indexing throws.
        char c = text[pos];
        if (c == '\"')
        {
            pos++;
            while (!IsEnd())
            {
                c = text[pos];
                if (c == '\"')
                {
                    pos++;
                    // Returns the content between the quotes, excluding both; with no closing
                    // quote the reader stays at the end and returns empty.
                    return text.Substring(first + 1, pos - first - 2);
                }
                pos++;
            }
        }
        return string.Empty;
    }

    //
    // считать и запомнить следующую фразу
    //
    public string GetText()
    {
        return GetText(m_skipChars);
    }

    //
    // считать и запомнить следующую строку текста
    //
    public string GetLine()
    {
        int i = pos;
        int len = -1;
        //
        // найти конец строки
        //
        while (!IsEnd())
        {
            char c = text[pos];
            if ((c == '\n') || (c == '\r'))
            {
                len = pos - i;
                pos++;
                break;
            }
            pos++;
        }
        // The substring excludes the consumed line break, so "a\nb" read from
        // position 0 yields "a".
        return text.Substring(i, len < 0 ? pos - i : len);
    }

    //
    // считать и запомнить следующую строку или фразу
    //
    public string GetWordOrText(string skipChars)
    {
        char s = text[pos];
        if (s == '"') return GetText(skipChars);
        return GetWord(skipChars);
    }

    public string GetWordOrText()
    {
        return GetWordOrText(m_skipChars);
    }

    //
    // считать и запомнить заключённое между двумя символами содержимое
    //
    public string GetBlock(char begin, char end, string skipChars)
    {
        // Uses the reader's stored separators, not the skipChars argument.
        SkipChars();
        //
        // проверить, следует ли за пробелами символ начала блока и отследить вложенные блоки
        //
        if (!IsChar(begin)) return null;
        //
        // найти соответствующий закрывающий символ
        //
        int braces = 0;
        // Counting starts at the opening character itself, so braces reaches 1 on the first step
        // and nested pairs balance out.
        int inipos = pos;
        while (!IsEnd())
        {
            char c = text[pos];
            if (c == begin)
            {
                braces++;
            }
            else
            if (c == end)
            {
                braces--;
                //
                // строку с заключённым блоком требуется возвратить
                //
                if (braces == 0)
                {
                    pos++;
                    break;
                }
            }
            pos++;
        }
        // Strips the outer opening and closing characters; "{a{b}}" gives "a{b}". An unclosed
        // block cuts off the last character instead.
        return text.Substring(inipos + 1, pos - inipos - 2);
    }

    public string GetBlock(char begin, char end)
    {
        return GetBlock(begin, end, m_skipChars);
    }
}
