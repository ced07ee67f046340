namespace QUAVIVIK.Logic
{
    public class CafeteriaDish
    {
        public string Name { get; set; }
        public decimal Price { get; set; }

        //e.g. "3.50 €", with the decimal separator of the current language
        public string FormattedPrice
        {
            get { return Price.ToString("0.00") + " €"; }
        }
    }
}
