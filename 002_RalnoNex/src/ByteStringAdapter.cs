/*
 * List adapter that shows the text values of a byte-keyed dictionary, one row per key, using the
 * country row layout.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;
using System.Linq;

namespace RalnoNex
{
    public class ByteStringAdapter : BaseAdapter<byte>
    {
        public List<byte> ItemsCodes;
        public Context Context;
        public  Dictionary<byte, string> CodesDictionary;

        public ByteStringAdapter(Context context, Dictionary<byte, string> codesDictionary)
        {
            Context = context;
            List<byte> codes = new List<byte>();
            CodesDictionary = codesDictionary;
            // The keys are copied once, in the dictionary's enumeration order. Keys added to the
            // dictionary later do not become rows, while changed values do show, because the same
            // dictionary is kept.
            foreach (byte code in CodesDictionary.Keys.ToArray())
            {
                codes.Add(code);
            }
            ItemsCodes = codes;
        }

        public override int Count
        {
            get { return ItemsCodes.Count; }
        }

        public override byte this[int position]
        {
            get { return ItemsCodes[position]; }
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // Inflate the view using our custom layout for each row
            View view = convertView ?? LayoutInflater.From(Context).Inflate(Resource.Layout.country_row, null, false);

            // Item name label
            TextView txtName = view.FindViewById<TextView>(Resource.Id.countryNameLabel);
            // Looks up the row's code in the dictionary; a key removed after construction makes
            // this throw KeyNotFoundException.
            txtName.Text = CodesDictionary[ItemsCodes[position]];

            // Return the completed row
            return view;
        }
    }
}
