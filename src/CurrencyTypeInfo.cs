using System;
using System.Collections.Generic;

/// <summary>
/// Extension methods to convert strings into Enum types. 
/// </summary>
public static class CurrencyTypeInfo
{
    /// <summary>
    /// This field is never read or written.
    /// </summary>
    private static Dictionary<string, int> s_dict;

    /// <summary>
    /// Convert a string to the appropriate <seealso cref="CurrencyType"/>
    /// </summary>
    public static CurrencyType GetCurrency(this string currencyString)
    {
        switch (currencyString)
        {
            case "GBP": return CurrencyType.GBP;
            case "EUR": return CurrencyType.Eur;
            case "USD": return CurrencyType.USD;
            case "YEN": return CurrencyType.Yen;
            default: return CurrencyType.None;
        }
    }
}
