// Stands in for Mono.Android's Android.Database.Sqlite namespace (imported by the code, nothing used).
namespace Android.Database.Sqlite
{
    public class SQLiteDatabase : Java.Lang.Object
    {
    }
}
