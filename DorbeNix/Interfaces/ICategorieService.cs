/*
 * Gives the full CategoriePhoto list and a call to refresh it.
 */
using DorbeNix.Models;
using System.Collections.Generic;

namespace DorbeNix.Interfaces
{
    public interface ICategorieService
    {
        List<CategoriePhoto> GetAllCategories();

        void RefreshCategories();
    }
}
