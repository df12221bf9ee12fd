// Stand-in for Android.Database.ICursor (Mono.Android): the rows a content query answers with.
using System;

namespace Android.Database
{
    public partial interface ICursor : IDisposable
    {
        int Count { get; }
        bool MoveToFirst();
        int GetColumnIndexOrThrow(string columnName);
        string GetString(int columnIndex);
        void Close();
    }
}
