/*
 * List adapter over a fixed list of country names built in code, one row per name using the
 * country row layout. The constructor fills the list with 241 entries in the exact order of the
 * Add calls, with no sorting or localization, so names always appear in English and in this order.
 * Count, the indexer and GetView all read the same Countries list, and Clear swaps in an empty
 * list and notifies the view. A row is identified by its position, not its name.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;

namespace RalnoNex
{
    public class CountryArrayAdapter : BaseAdapter<string>
    {
        public List<string> Countries;
        public Context Context;

        public CountryArrayAdapter(Context context)
        {
            List<string> countries = new List<string>();

            // Generate a hard coded list of countries
            countries.Add("Afghanistan");
            // Each Add appends at the next index: Afghanistan is 0, Albania 1, Algeria 2. An
            // entry's index is its place in this sequence, counting from zero.
            countries.Add("Albania");
            countries.Add("Algeria");
            countries.Add("American Samoa");
            countries.Add("Andorra");
            countries.Add("Angola");
            countries.Add("Anguilla");
            countries.Add("Antarctica");
            countries.Add("Antigua and Barbuda");
            countries.Add("Argentina");
            countries.Add("Armenia");
            countries.Add("Aruba");
            countries.Add("Australia");
            countries.Add("Austria");
            countries.Add("Azerbaijan");
            countries.Add("Bahamas");
            countries.Add("Bahrain");
            countries.Add("Bangladesh");
            countries.Add("Barbados");
            countries.Add("Belarus");
            countries.Add("Belgium");
            countries.Add("Belize");
            countries.Add("Benin");
            countries.Add("Bermuda");
            countries.Add("Bhutan");
            countries.Add("Bolivia");
            countries.Add("Bosnia and Herzegovina");
            countries.Add("Botswana");
            countries.Add("Bouvet Island");
            // Entries are stored exactly as written; what the user sees and what the indexer
            // returns for position 29 is this text.
            countries.Add("Brasil");
            countries.Add("British Indian Ocean Territory");
            countries.Add("Brunei Darussalam");
            countries.Add("Bulgaria");
            countries.Add("Burkina Faso");
            countries.Add("Burundi");
            countries.Add("Cambodia");
            countries.Add("Cameroon");
            countries.Add("Canada");
            countries.Add("Cape Verde");
            countries.Add("Cayman Islands");
            countries.Add("Central African Republic");
            countries.Add("Chad");
            countries.Add("Chile");
            countries.Add("China");
            countries.Add("Christmas Island");
            countries.Add("Cocos (Keeling) Islands");
            countries.Add("Colombia");
            countries.Add("Comoros");
            // These two entries hold the same text, at positions 48 and 49. GetItemId returns the
            // position, so the list view still treats them as distinct rows. A lookup by name,
            // such as List.IndexOf, would find position 48 first.
            countries.Add("Congo");
            countries.Add("Congo");
            countries.Add("Cook Islands");
            countries.Add("Costa Rica");
            countries.Add("Cote D'ivoire");
            countries.Add("Croatia");
            countries.Add("Cuba");
            countries.Add("Cyprus");
            countries.Add("Czech Republic");
            countries.Add("Denmark");
            countries.Add("Djibouti");
            countries.Add("Dominica");
            countries.Add("Dominican Republic");
            countries.Add("East Timor");
            countries.Add("Ecuador");
            countries.Add("Egypt");
            countries.Add("El Salvador");
            countries.Add("Equatorial Guinea");
            countries.Add("Eritrea");
            countries.Add("Estonia");
            countries.Add("Ethiopia");
            countries.Add("Falkland Islands (Malvinas)");
            countries.Add("Faroe Islands");
            countries.Add("Fiji");
            countries.Add("Finland");
            countries.Add("France");
            countries.Add("French Guiana");
            countries.Add("French Polynesia");
            countries.Add("French Southern Territories");
            countries.Add("Gabon");
            countries.Add("Gambia");
            countries.Add("Georgia");
            countries.Add("Germany");
            countries.Add("Ghana");
            countries.Add("Gibraltar");
            countries.Add("Greece");
            countries.Add("Greenland");
            countries.Add("Grenada");
            countries.Add("Guadeloupe");
            countries.Add("Guam");
            countries.Add("Guatemala");
            countries.Add("Guinea");
            countries.Add("Guinea-bissau");
            countries.Add("Guyana");
            countries.Add("Haiti");
            countries.Add("Heard Island and Mcdonald Islands");
            // Position 94 holds this name, between Heard Island and Honduras, so the shown order
            // follows the Add calls rather than the alphabet.
            countries.Add("Vatican City");
            countries.Add("Honduras");
            countries.Add("Hong Kong");
            countries.Add("Hungary");
            countries.Add("Iceland");
            countries.Add("India");
            countries.Add("Indonesia");
            countries.Add("Iran");
            countries.Add("Iraq");
            countries.Add("Ireland");
            countries.Add("Israel");
            countries.Add("Italy");
            countries.Add("Jamaica");
            countries.Add("Japan");
            countries.Add("Jordan");
            countries.Add("Kazakstan");
            countries.Add("Kenya");
            countries.Add("Kiribati");
            // North Korea and South Korea sit at positions 112 and 113, inside the K block.
            countries.Add("North Korea");
            countries.Add("South Korea");
            countries.Add("Kosovo");
            countries.Add("Kuwait");
            countries.Add("Kyrgyzstan");
            countries.Add("Laos");
            countries.Add("Latvia");
            countries.Add("Lebanon");
            countries.Add("Lesotho");
            countries.Add("Liberia");
            countries.Add("Libyan Arab Jamahiriya");
            countries.Add("Liechtenstein");
            countries.Add("Lithuania");
            countries.Add("Luxembourg");
            countries.Add("Macau");
            countries.Add("Macedonia");
            countries.Add("Madagascar");
            countries.Add("Malawi");
            countries.Add("Malaysia");
            countries.Add("Maldives");
            countries.Add("Mali");
            countries.Add("Malta");
            countries.Add("Marshall Islands");
            countries.Add("Martinique");
            countries.Add("Mauritania");
            countries.Add("Mauritius");
            countries.Add("Mayotte");
            countries.Add("Mexico");
            countries.Add("Micronesia");
            countries.Add("Moldova");
            countries.Add("Monaco");
            countries.Add("Mongolia");
            // Montserrat at 144 comes before Montenegro at 145; any caller mapping positions to
            // names must use these exact indices.
            countries.Add("Montserrat");
            countries.Add("Montenegro");
            countries.Add("Morocco");
            countries.Add("Mozambique");
            countries.Add("Myanmar");
            countries.Add("Namibia");
            countries.Add("Nauru");
            countries.Add("Nepal");
            countries.Add("Netherlands");
            countries.Add("Netherlands Antilles");
            countries.Add("New Caledonia");
            countries.Add("New Zealand");
            countries.Add("Nicaragua");
            countries.Add("Niger");
            countries.Add("Nigeria");
            countries.Add("Niue");
            countries.Add("Norfolk Island");
            countries.Add("Northern Mariana Islands");
            countries.Add("Norway");
            countries.Add("Oman");
            countries.Add("Pakistan");
            countries.Add("Palau");
            countries.Add("Palestine");
            countries.Add("Panama");
            countries.Add("Papua New Guinea");
            countries.Add("Paraguay");
            countries.Add("Peru");
            countries.Add("Philippines");
            countries.Add("Pitcairn");
            countries.Add("Poland");
            countries.Add("Portugal");
            countries.Add("Puerto Rico");
            countries.Add("Qatar");
            countries.Add("Reunion");
            countries.Add("Romania");
            countries.Add("Russia");
            countries.Add("Rwanda");
            countries.Add("Saint Helena");
            countries.Add("Saint Kitts and Nevis");
            countries.Add("Saint Lucia");
            countries.Add("Saint Pierre and Miquelon");
            countries.Add("Saint Vincent and The Grenadines");
            countries.Add("Samoa");
            countries.Add("San Marino");
            countries.Add("Sao Tome and Principe");
            countries.Add("Saudi Arabia");
            countries.Add("Senegal");
            countries.Add("Serbia");
            countries.Add("Seychelles");
            countries.Add("Sierra Leone");
            countries.Add("Singapore");
            countries.Add("Slovakia");
            countries.Add("Slovenia");
            countries.Add("Solomon Islands");
            countries.Add("Somalia");
            countries.Add("South Africa");
            countries.Add("South Georgia and The South Sandwich Islands");
            countries.Add("Spain");
            countries.Add("Sri Lanka");
            countries.Add("Sudan");
            countries.Add("Suriname");
            countries.Add("Svalbard and Jan Mayen");
            countries.Add("Swaziland");
            countries.Add("Sweden");
            countries.Add("Switzerland");
            countries.Add("Syrian Arab Republic");
            // A name containing a comma, like this one at position 210, is a single entry; the
            // text is never split.
            countries.Add("Taiwan, Province Of China");
            countries.Add("Tajikistan");
            countries.Add("Tanzania");
            countries.Add("Thailand");
            countries.Add("Togo");
            countries.Add("Tokelau");
            countries.Add("Tonga");
            countries.Add("Trinidad and Tobago");
            countries.Add("Tunisia");
            countries.Add("Turkey");
            countries.Add("Turkmenistan");
            countries.Add("Turks and Caicos Islands");
            countries.Add("Tuvalu");
            countries.Add("Uganda");
            countries.Add("Ukraine");
            countries.Add("United Arab Emirates");
            countries.Add("United Kingdom");
            // United States is position 227. A caller that preselects a country by index depends
            // on every earlier entry staying in place, since adding or removing a line above
            // shifts all later indices.
            countries.Add("United States");
            countries.Add("United States Minor Outlying Islands");
            countries.Add("Uruguay");
            countries.Add("Uzbekistan");
            countries.Add("Vanuatu");
            countries.Add("Venezuela");
            countries.Add("Viet Nam");
            countries.Add("Virgin Islands, British");
            countries.Add("Virgin Islands, U.s.");
            countries.Add("Wallis and Futuna");
            countries.Add("Western Sahara");
            countries.Add("Yemen");
            countries.Add("Zambia");
            // Zimbabwe is the last entry, at position 240, so Count is 241 after construction.
            countries.Add("Zimbabwe");

            Countries = countries;
            // Context is used only by GetView, to get a LayoutInflater for new rows.
            Context = context;
        }

		public override int Count 
		{
            // Returns the current list's size: 241 after construction, 0 after Clear.
            get { return Countries.Count; }
        }

		public override string this[int position] 
		{
            // Position must be in the range 0 to Count minus 1; outside it, the List indexer
            // throws ArgumentOutOfRangeException.
            get { return Countries[position]; }
        }

        public override long GetItemId(int position)
        {
            // The id is the position itself, so ids follow whatever list is current; after Clear
            // no ids remain.
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // Inflate the view using our custom layout for each row
			View view = convertView ?? LayoutInflater.From(Context).Inflate(Resource.Layout.country_row, null, false);

            // Country name label
            TextView txtName = view.FindViewById<TextView>(Resource.Id.countryNameLabel);
            // The label shows the raw list text, so the duplicate names render identically and
            // differ only by position.
            txtName.Text = Countries[position];

            // Return the completed row
            return view;
        }

        // Wipe the countries in a given adapter
        public void Clear()
        {
            // A fresh empty list replaces the old one rather than clearing it in place. The
            // adapter has no method to refill it, so the 241 names are gone for this instance.
            Countries = new List<string>();
            // Without this call an attached list view would keep drawing the old rows while Count
            // already reports 0.
            NotifyDataSetChanged();
        }
    }
}
