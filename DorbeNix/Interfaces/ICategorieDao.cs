/*
 * Local storage for CategoriePhoto records: read them all, add one, or delete every one.
 */
using DorbeNix.Models;
using System.Collections.Generic;

namespace DorbeNix.Interfaces
{
    public interface ICategorieDao
    {
        List<CategoriePhoto> GetAllCategories();

        void AddCategorie(CategoriePhoto categorie);

        void DeleteAllCategories();
    }
}
