using System;
using System.Collections.Generic;
using System.Globalization;

namespace RepCommon
{
    /// <summary>
    /// Writes values as SQL text: lists for IN(...) and dates, whatever the culture.
    /// </summary>
    static class StringSQL
    {
        /// <summary>Gives "1,2,3", or NULL when there are none, so that IN(NULL) matches nothing.</summary>
        public static string GenerationIN(IEnumerable<long> Numeros)
        {
            string liste = string.Join(",", Numeros);
            return liste == "" ? "NULL" : liste;
        }

        public static string FormatSQLDate(DateTime Date)
        {
            return Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        public static string FormatSQLDateTime(DateTime Date)
        {
            return Date.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }
    }
}
