namespace DorbeNix.Models.Dto
{
    /// <summary>
    /// A photo as it is uploaded. Dateprisevue is "yyyy-MM-dd HH:mm".
    /// </summary>
    public class PhotoDto
    {
        public string Nom { get; set; }

        public string Md5 { get; set; }

        public string Dateprisevue { get; set; }

        public int Categorie { get; set; }

        public int SousCategorie { get; set; }

        public long Size { get; set; }
    }
}
