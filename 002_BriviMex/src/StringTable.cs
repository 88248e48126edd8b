// Stand-in for the hidden string table. It decodes nothing: for an id it returns a token made from the
// id alone, shaped as a GUID that starts with a letter (f...), so ids used as GUIDs parse, ids used as
// XML or file names are valid, and distinct ids stay distinct.
using System;

public class StringTable
{
    public static StringTable Default = new StringTable();

    private static string Token(int id)
    {
        return new Guid(unchecked((int)(0xF0000000u | (uint)id)), 0, 0, new byte[8]).ToString();
    }

    public string p3FUn4AA20(int id) { return Token(id); }

    public string GetString(int id) { return Token(id); }

    public object Get(int id) { return Token(id); }
}
