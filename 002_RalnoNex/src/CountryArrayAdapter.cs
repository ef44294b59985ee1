using Android.Content;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;

namespace RalnoNex
{
    /// <summary>
    /// Adapter for a fixed country list. Each row shows the country name, and the position doubles
    /// as the item id.
    /// </summary>
    public class CountryArrayAdapter : BaseAdapter<string>
    {
        public List<string> Countries;
        public Context Context;

        public CountryArrayAdapter(Context context)
        {
            // The names are added in display order. Position in this list is what callers get back
            // from a selection, so inserting or reordering entries changes which index maps to
            // which country.
            List<string> l = new List<string>();

            // Generate a hard coded list of countries
            l.Add("Afghanistan");
            l.Add("Albania");
            l.Add("Algeria");
            l.Add("American Samoa");
            l.Add("Andorra");
            l.Add("Angola");
            l.Add("Anguilla");
            l.Add("Antarctica");
            l.Add("Antigua and Barbuda");
            l.Add("Argentina");
            l.Add("Armenia");
            l.Add("Aruba");
            l.Add("Australia");
            l.Add("Austria");
            l.Add("Azerbaijan");
            l.Add("Bahamas");
            l.Add("Bahrain");
            l.Add("Bangladesh");
            l.Add("Barbados");
            l.Add("Belarus");
            l.Add("Belgium");
            l.Add("Belize");
            l.Add("Benin");
            l.Add("Bermuda");
            l.Add("Bhutan");
            l.Add("Bolivia");
            l.Add("Bosnia and Herzegovina");
            l.Add("Botswana");
            l.Add("Bouvet Island");
            l.Add("Brasil");
            l.Add("British Indian Ocean Territory");
            l.Add("Brunei Darussalam");
            l.Add("Bulgaria");
            l.Add("Burkina Faso");
            l.Add("Burundi");
            l.Add("Cambodia");
            l.Add("Cameroon");
            l.Add("Canada");
            l.Add("Cape Verde");
            l.Add("Cayman Islands");
            l.Add("Central African Republic");
            l.Add("Chad");
            l.Add("Chile");
            l.Add("China");
            l.Add("Christmas Island");
            l.Add("Cocos (Keeling) Islands");
            l.Add("Colombia");
            l.Add("Comoros");
            l.Add("Congo");
            l.Add("Congo");
            l.Add("Cook Islands");
            l.Add("Costa Rica");
            l.Add("Cote D'ivoire");
            l.Add("Croatia");
            l.Add("Cuba");
            l.Add("Cyprus");
            l.Add("Czech Republic");
            l.Add("Denmark");
            l.Add("Djibouti");
            l.Add("Dominica");
            l.Add("Dominican Republic");
            l.Add("East Timor");
            l.Add("Ecuador");
            l.Add("Egypt");
            l.Add("El Salvador");
            l.Add("Equatorial Guinea");
            l.Add("Eritrea");
            l.Add("Estonia");
            l.Add("Ethiopia");
            l.Add("Falkland Islands (Malvinas)");
            l.Add("Faroe Islands");
            l.Add("Fiji");
            l.Add("Finland");
            l.Add("France");
            l.Add("French Guiana");
            l.Add("French Polynesia");
            l.Add("French Southern Territories");
            l.Add("Gabon");
            l.Add("Gambia");
            l.Add("Georgia");
            l.Add("Germany");
            l.Add("Ghana");
            l.Add("Gibraltar");
            l.Add("Greece");
            l.Add("Greenland");
            l.Add("Grenada");
            l.Add("Guadeloupe");
            l.Add("Guam");
            l.Add("Guatemala");
            l.Add("Guinea");
            l.Add("Guinea-bissau");
            l.Add("Guyana");
            l.Add("Haiti");
            l.Add("Heard Island and Mcdonald Islands");
            l.Add("Vatican City");
            l.Add("Honduras");
            l.Add("Hong Kong");
            l.Add("Hungary");
            l.Add("Iceland");
            l.Add("India");
            l.Add("Indonesia");
            l.Add("Iran");
            l.Add("Iraq");
            l.Add("Ireland");
            l.Add("Israel");
            l.Add("Italy");
            l.Add("Jamaica");
            l.Add("Japan");
            l.Add("Jordan");
            l.Add("Kazakstan");
            l.Add("Kenya");
            l.Add("Kiribati");
            l.Add("North Korea");
            l.Add("South Korea");
            l.Add("Kosovo");
            l.Add("Kuwait");
            l.Add("Kyrgyzstan");
            l.Add("Laos");
            l.Add("Latvia");
            l.Add("Lebanon");
            l.Add("Lesotho");
            l.Add("Liberia");
            l.Add("Libyan Arab Jamahiriya");
            l.Add("Liechtenstein");
            l.Add("Lithuania");
            l.Add("Luxembourg");
            l.Add("Macau");
            l.Add("Macedonia");
            l.Add("Madagascar");
            l.Add("Malawi");
            l.Add("Malaysia");
            l.Add("Maldives");
            l.Add("Mali");
            l.Add("Malta");
            l.Add("Marshall Islands");
            l.Add("Martinique");
            l.Add("Mauritania");
            l.Add("Mauritius");
            l.Add("Mayotte");
            l.Add("Mexico");
            l.Add("Micronesia");
            l.Add("Moldova");
            l.Add("Monaco");
            l.Add("Mongolia");
            l.Add("Montserrat");
            l.Add("Montenegro");
            l.Add("Morocco");
            l.Add("Mozambique");
            l.Add("Myanmar");
            l.Add("Namibia");
            l.Add("Nauru");
            l.Add("Nepal");
            l.Add("Netherlands");
            l.Add("Netherlands Antilles");
            l.Add("New Caledonia");
            l.Add("New Zealand");
            l.Add("Nicaragua");
            l.Add("Niger");
            l.Add("Nigeria");
            l.Add("Niue");
            l.Add("Norfolk Island");
            l.Add("Northern Mariana Islands");
            l.Add("Norway");
            l.Add("Oman");
            l.Add("Pakistan");
            l.Add("Palau");
            l.Add("Palestine");
            l.Add("Panama");
            l.Add("Papua New Guinea");
            l.Add("Paraguay");
            l.Add("Peru");
            l.Add("Philippines");
            l.Add("Pitcairn");
            l.Add("Poland");
            l.Add("Portugal");
            l.Add("Puerto Rico");
            l.Add("Qatar");
            l.Add("Reunion");
            l.Add("Romania");
            l.Add("Russia");
            l.Add("Rwanda");
            l.Add("Saint Helena");
            l.Add("Saint Kitts and Nevis");
            l.Add("Saint Lucia");
            l.Add("Saint Pierre and Miquelon");
            l.Add("Saint Vincent and The Grenadines");
            l.Add("Samoa");
            l.Add("San Marino");
            l.Add("Sao Tome and Principe");
            l.Add("Saudi Arabia");
            l.Add("Senegal");
            l.Add("Serbia");
            l.Add("Seychelles");
            l.Add("Sierra Leone");
            l.Add("Singapore");
            l.Add("Slovakia");
            l.Add("Slovenia");
            l.Add("Solomon Islands");
            l.Add("Somalia");
            l.Add("South Africa");
            l.Add("South Georgia and The South Sandwich Islands");
            l.Add("Spain");
            l.Add("Sri Lanka");
            l.Add("Sudan");
            l.Add("Suriname");
            l.Add("Svalbard and Jan Mayen");
            l.Add("Swaziland");
            l.Add("Sweden");
            l.Add("Switzerland");
            l.Add("Syrian Arab Republic");
            l.Add("Taiwan, Province Of China");
            l.Add("Tajikistan");
            l.Add("Tanzania");
            l.Add("Thailand");
            l.Add("Togo");
            l.Add("Tokelau");
            l.Add("Tonga");
            l.Add("Trinidad and Tobago");
            l.Add("Tunisia");
            l.Add("Turkey");
            l.Add("Turkmenistan");
            l.Add("Turks and Caicos Islands");
            l.Add("Tuvalu");
            l.Add("Uganda");
            l.Add("Ukraine");
            l.Add("United Arab Emirates");
            l.Add("United Kingdom");
            l.Add("United States");
            l.Add("United States Minor Outlying Islands");
            l.Add("Uruguay");
            l.Add("Uzbekistan");
            l.Add("Vanuatu");
            l.Add("Venezuela");
            l.Add("Viet Nam");
            l.Add("Virgin Islands, British");
            l.Add("Virgin Islands, U.s.");
            l.Add("Wallis and Futuna");
            l.Add("Western Sahara");
            l.Add("Yemen");
            l.Add("Zambia");
            l.Add("Zimbabwe");

            // The adapter keeps this list itself, and Clear replaces it rather than emptying it.
            Countries = l;
            Context = context;
        }

		/// <summary>
		/// Reflects whichever list is current, so it is zero after Clear.
		/// </summary>
		public override int Count 
		{
            get { return Countries.Count; }
        }

		public override string this[int position] 
		{
            // An index outside 0..Count-1 throws from List.
            get { return Countries[position]; }
        }

        public override long GetItemId(int position)
        {
            // Ids are positions, so they are only stable while the list is not changed.
            return position;
        }

        /// <summary>
        /// convertView is reused when the list supplies one, so every row field is assigned each
        /// time to avoid showing a recycled row's old name.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // Inflate the view using our custom layout for each row
			View view = convertView ?? LayoutInflater.From(Context).Inflate(Resource.Layout.country_row, null, false);

            // Country name label
            TextView txtCode = view.FindViewById<TextView>(Resource.Id.countryNameLabel);
            txtCode.Text = Countries[position];

            // Return the completed row
            return view;
        }

        // Wipe the countries in a given adapter
        public void Clear()
        {
            // A new list is assigned, and NotifyDataSetChanged makes the bound view redraw with
            // zero rows.
            Countries = new List<string>();
            NotifyDataSetChanged();
        }
    }
}
