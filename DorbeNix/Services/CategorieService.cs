/*
 * Seeds the photo-category store with a fixed catalogue and reads it back, both through the
 * injected ICategorieDao. RefreshCategories builds four categories holding 17 subcategories with
 * ids 1 to 17 and hands each category to AddCategorie. GetAllCategories returns whatever the DAO
 * holds.
 */
using System.Collections.Generic;
using DorbeNix.Common;
using DorbeNix.Interfaces;
using DorbeNix.Models;
using NLog;

namespace DorbeNix.Services
{
    public class CategorieService : ICategorieService
    {
        public readonly ICategorieDao _categorieDao;
        private readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        public CategorieService(ICategorieDao categorieDao)
        { 
            _categorieDao = categorieDao;
        }

        /// <summary>
        /// Each call passes the same four categories anew to AddCategorie; whether repeats replace
        /// or duplicate stored rows is decided by the DAO.
        /// </summary>
        public void RefreshCategories()
        {
            Logger.Debug("Refreshing Categories...");

            // Category ids do not follow the order in which they are added: Administratif (4),
            // Identification (1), État du véhicule (2), Sinistre (3).
            var categorieAdmin = new CategoriePhoto
            {
                Id = 4,
                Name = "Administratif",
                SousCategories = new List<SousCategoriePhoto> {
                    new SousCategoriePhoto{ Id = 1, Name = "Certificat immatriculation", Expected = 1},
                }
            };

            // Subcategory ids run on across categories rather than restarting, so each id names
            // one subcategory; here Expected is 1 for eight entries and 0 for five.
            var categorieIdentification = new CategoriePhoto
            {
                Id = 1,
                Name = "Identification",
                SousCategories = new List<SousCategoriePhoto> {
                    new SousCategoriePhoto{ Id = 2, Name = "Vue d'ensemble", Expected = 1},
                    new SousCategoriePhoto{ Id = 3, Name = "3/4 AVG", Expected = 1},
                    new SousCategoriePhoto{ Id = 4, Name = "3/4 AVD", Expected = 1},
                    new SousCategoriePhoto{ Id = 5, Name = "3/4 ARG", Expected = 1},
                    new SousCategoriePhoto{ Id = 6, Name = "3/4 ARD", Expected = 1},
                    new SousCategoriePhoto{ Id = 7, Name = "Plaque minéralogique", Expected = 1},
                    new SousCategoriePhoto{ Id = 8, Name = "N° frappé à froid", Expected = 1},
                    new SousCategoriePhoto{ Id = 9, Name = "Plaque constructeur", Expected = 0},
                    new SousCategoriePhoto{ Id = 10, Name = "Compteur kilométrique", Expected = 1},
                    new SousCategoriePhoto{ Id = 11, Name = "Pneu AVG", Expected = 0},
                    new SousCategoriePhoto{ Id = 12, Name = "Pneu AVD", Expected = 0},
                    new SousCategoriePhoto{ Id = 13, Name = "Pneu ARG", Expected = 0},
                    new SousCategoriePhoto{ Id = 14, Name = "Pneu ARD", Expected = 0},
                }
            };

            // Both entries here expect 2; the name Elément endommagé also appears under id 17 in
            // État du véhicule, so only ids, not names, tell subcategories apart.
            var categorieSinistre = new CategoriePhoto
            {
                Id = 3,
                Name = "Sinistre",
                SousCategories = new List<SousCategoriePhoto> {
                    new SousCategoriePhoto{ Id = 15, Name = "Vue globale du choc", Expected = 2},
                    new SousCategoriePhoto{ Id = 16, Name = "Elément endommagé", Expected = 2},
                }
            };

            // The only subcategory here expects 0, so across the whole catalogue Expected sums to
            // 13: 1 + 8 + 4 + 0.
            var categorieEtat = new CategoriePhoto
            {
                Id = 2,
                Name = "État du véhicule",
                SousCategories = new List<SousCategoriePhoto> {
                    new SousCategoriePhoto{ Id = 17, Name = "Elément endommagé", Expected = 0 },
                }
            };

            _categorieDao.AddCategorie(categorieAdmin);
            _categorieDao.AddCategorie(categorieIdentification);
            _categorieDao.AddCategorie(categorieEtat);
            _categorieDao.AddCategorie(categorieSinistre);

        }

        public List<CategoriePhoto> GetAllCategories()
        {
            return _categorieDao.GetAllCategories();
        }
    }
}
