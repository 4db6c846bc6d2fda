using System;
using System.Data;

namespace PomocneRad
{
    /// <summary>
    /// Odczyt wartości kolumny z bieżącego wiersza readera (NULL daje 0 lub pusty ciąg)
    /// </summary>
    public class SqlDataHelper
    {
        public static int GetInt(IDataReader reader, string column)
        {
            object value = reader[column];
            return value == null || value == DBNull.Value ? 0 : Convert.ToInt32(value);
        }

        public static string GetString(IDataReader reader, string column)
        {
            object value = reader[column];
            return value == null || value == DBNull.Value ? "" : Convert.ToString(value);
        }
    }
}
