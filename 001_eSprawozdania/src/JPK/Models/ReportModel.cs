/*
 * Company and address data kept for one report, serialized to XML by ReportsList with one element
 * per string property; unset values stay null.
 */
using System;

namespace JPK.Models
{
    [Serializable()]
    public class ReportModel
    {
        /// <summary>
        /// Key that ReportsList matches on when loading and replacing records.
        /// </summary>
        public string SprawozdanieKod { get; set; }
        public string SprawozdanieNazwa { get; set; }
        public string PelnaNazwa { get; set; }
        public string NazwaUlicy { get; set; }
        public string NrBudynku { get; set; }
        public string NrLokalu { get; set; }
        public string KodPocztowy { get; set; }
        public string Miejscowosc { get; set; }
        public string UrzadPocztowy { get; set; }
        public string Gmina { get; set; }
        public string Powiat { get; set; }
        public string Wojewodztwo { get; set; }
        public string KodPKD { get; set; }
        public string NIP { get; set; }
        public string KRS { get; set; }
        public string Sad { get; set; }
        public string Zakres { get; set; }
        public string JednostMacierz { get; set; }
        /// <summary>
        /// Saved and loaded with the record, like the other fields.
        /// </summary>
        public string Error { get; set; }
    }
}
