/*
 * Returns a sqlite-net SQLiteConnection; each implementation decides how it is opened.
 */
using SQLite;

namespace DorbeNix.Interfaces
{
    public interface ISQLite
    {
        SQLiteConnection GetConnection();
    }
}
