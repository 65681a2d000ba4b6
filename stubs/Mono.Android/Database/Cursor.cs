// Stand-in for Mono.Android's Android.Database.ICursor and MatrixCursor: rows of a query result.
using System;
using System.Collections.Generic;

namespace Android.Database
{
    public interface ICursor : IDisposable
    {
        bool MoveToFirst();
        int GetColumnIndex(string columnName);
        string GetString(int columnIndex);
    }

    public class MatrixCursor : ICursor
    {
        private readonly string[] _columns;
        private readonly List<object[]> _rows = new List<object[]>();
        private int _position = -1;

        public MatrixCursor(string[] columnNames, params object[][] rows)
        {
            _columns = columnNames;
            _rows.AddRange(rows);
        }

        public bool MoveToFirst()
        {
            _position = 0;
            return _rows.Count > 0;
        }

        public int GetColumnIndex(string columnName) => Array.IndexOf(_columns, columnName);

        /// <summary>
        /// Reading before MoveToFirst or from an empty cursor throws ArgumentOutOfRangeException
        /// here, not Android's CursorIndexOutOfBoundsException.
        /// </summary>
        public string GetString(int columnIndex) => _rows[_position][columnIndex]?.ToString();

        public void Dispose() => _rows.Clear();
    }
}
