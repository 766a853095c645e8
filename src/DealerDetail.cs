/*
 * A plain dealer row that Realm does not store, holding a position index and a KM distance
 * alongside the name, city, code and phone fields of DealerCategoryWS.
 */
namespace MyGoogleMaps
{
    public class DealerDetail
    {
        public int INDEX
        {
            get;
            set;
        }

        public string NAMA
        {
            get;
            set;
        }

        public string KOTA
        {
            get;
            set;
        }

        public double KM
        {
            get;
            set;
        }

        public string KODE_MD
        {
            get;
            set;
        }

        public string NO_TELP
        {
            get;
            set;
        }

        public string NO_TELP2
        {
            get;
            set;
        }
    }
}
