using System.Collections.Generic;
using System.Linq;
using DorbeNix.Interfaces;
using DorbeNix.Models;
using SQLiteNetExtensions.Extensions;

namespace DorbeNix.Dao
{
    /// <summary>
    /// Photo categories with their sub-categories. Their Ids are fixed, so adding a category again
    /// replaces it.
    /// </summary>
    public class CategorieDao : AbstractDao, ICategorieDao
    {
        /// <summary>
        /// New instances on each call, so each dossier can hold its own counts.
        /// </summary>
        public List<CategoriePhoto> GetAllCategories()
        {
            return Connection.GetAllWithChildren<CategoriePhoto>(recursive: true);
        }

        public void AddCategorie(CategoriePhoto categorie)
        {
            Connection.RunInTransaction(() => Connection.InsertOrReplaceWithChildren(categorie, recursive: true));
        }

        public void DeleteAllCategories()
        {
            Connection.RunInTransaction(() =>
            {
                foreach (var categorie in Connection.Table<CategoriePhoto>().ToList())
                    Connection.Delete(categorie, recursive: true);
            });
        }
    }
}
