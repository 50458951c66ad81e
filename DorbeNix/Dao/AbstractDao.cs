/*
 * Gives each DAO a SQLite connection from the platform service, opened lazily. The first read of
 * Connection creates the tables of all twelve models before caching the connection, so every DAO
 * query runs against an existing schema.
 */
using DorbeNix.Interfaces;
using DorbeNix.Models;
using SQLite;
using Xamarin.Forms;

namespace DorbeNix.Dao
{
    /// <summary>
    /// Base of the DAOs: the platform's SQLite connection, taken on first use, when the tables of
    /// the models are created if missing.
    /// </summary>
    public abstract class AbstractDao
    {
        /// <summary>
        /// An instance field, not static: each DAO object asks the platform service for its own
        /// connection.
        /// </summary>
        private SQLiteConnection _connection;

        protected SQLiteConnection Connection
        {
            get
            {
                if (_connection == null)
                {
                    var connection = DependencyService.Get<ISQLite>().GetConnection();
                    connection.CreateTable<Dossier>();
                    connection.CreateTable<Photo>();
                    connection.CreateTable<CategoriePhoto>();
                    connection.CreateTable<SousCategoriePhoto>();
                    connection.CreateTable<EtatVehicule>();
                    connection.CreateTable<Zone>();
                    connection.CreateTable<Carrosserie>();
                    connection.CreateTable<Pneu>();
                    connection.CreateTable<Feux>();
                    connection.CreateTable<InfoVehicule>();
                    connection.CreateTable<Carburant>();
                    connection.CreateTable<PareBrise>();
                    // Stored only after every CreateTable succeeds, so if one throws the field
                    // stays null and the next access tries again.
                    _connection = connection;
                }
                return _connection;
            }
        }
    }
}
