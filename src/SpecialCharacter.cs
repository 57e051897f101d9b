/*
 * Turns the text codes "(TM)" and "(RT)" in a string into the ™ and ® symbols.
 */
using UnityEngine;

public static class SpecialCharacter
{
    private const string tmSpecial = "™";
    private const string tmCode = "(TM)";
    private const string rtSpecial = "®";
    private const string rtCode = "(RT)";

    /// <summary>
    /// Replaces every occurrence. For example, "Brand(TM) Soap(RT)" becomes "Brand™ Soap®". A null
    /// argument throws NullReferenceException when Contains is called.
    /// </summary>
    public static string AddSpecialCharacters(string dirtyString)
    {
        if (dirtyString.Contains(tmCode))
            dirtyString = dirtyString.Replace(tmCode, tmSpecial);

        if (dirtyString.Contains(rtCode))
            dirtyString = dirtyString.Replace(rtCode, rtSpecial);

        return dirtyString;
    }
}
