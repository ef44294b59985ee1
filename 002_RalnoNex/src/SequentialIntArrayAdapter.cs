/*
 * A list adapter over the integers from numInit to numFinal inclusive. Each one is shown as the
 * number, optionally followed by an item name. GetView reuses convertView or inflates
 * array_adapter_item and writes into its txtName view. PluralEnding is added unless the number is
 * exactly 1. Add appends to the list, and Clear replaces it with an empty one.
 */
#region Using Directives

using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

using System.Collections.Generic;
#endregion

namespace RalnoNex
{
    public class SequentialIntArrayAdapter : BaseAdapter<int>
    {
        public List<int>? Nums;
        public Context? Context;
        public string? ItemName;
        public string PluralEnding = "s";

        /// <summary>
        /// With an empty item name, GetView shows bare numbers.
        /// </summary>
        public SequentialIntArrayAdapter(Context context, int numInit, int numFinal) : this(context, numInit, numFinal, "") { }

        public SequentialIntArrayAdapter(Context context, int numInit, int numFinal, int stringResource) : this(context, numInit, numFinal)
        {
            // The chained constructor has already set Context, so the resource string replaces the
            // empty name.
            ItemName = Context?.GetString(stringResource);
        }

        public SequentialIntArrayAdapter(Context context, int numInit, int numFinal, string itemName)
        {
            Nums = new List<int>();

            // Inclusive range: (1, 3) gives 1, 2, 3, and numInit above numFinal gives an empty
            // list.
            for (int i = numInit; i <= numFinal; i++)
                Nums.Add(i);

            Context = context;
            ItemName = itemName;
        }

        public override int Count => Nums!.Count;
        public override int this[int position] => Nums![position];

        public override long GetItemId(int position)
        {
            // The id is simply the position, not the value.
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView ?? LayoutInflater.From(Context).Inflate(Resource.Layout.array_adapter_item, null, false);

            TextView txtItem = view.FindViewById<TextView>(Resource.Id.txtName)!;

            // With ItemName "day": 1 shows "1 day", while 0 and 2 show "0 days" and "2 days".
            if (ItemName != "")
            {
                if (Nums![position] != 1)
                    txtItem.Text = Nums[position].ToString() + " " + ItemName + PluralEnding;
                else
                    txtItem.Text = Nums[position].ToString() + " " + ItemName;
            }
            else
            {
                txtItem.Text = Nums![position].ToString();
            }

            return view;
        }

        public void Add(int num)
        {
            Nums?.Add(num);
        }

        public void Clear()
        {
            // Swaps in a new list; no change notification is raised here, so the caller must
            // refresh the view.
            Nums = new List<int>();
        }
    }
}
