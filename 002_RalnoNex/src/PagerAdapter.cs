/*
 * Builds the fixed list of pager pages: six common pages, then extra pages chosen by the tag
 * string. Count and GetItem read straight from Fragments, so the pager shows exactly the list
 * built in the constructor, in that order.
 */
#region Using Directives

using System.Collections.Generic;
using RalnoNex.Fragments;
using Android.OS;
using Android.Support.V4.App;
using Fragment = Android.Support.V4.App.Fragment;
#endregion

namespace RalnoNex
{
    public class PagerAdapter : FragmentPagerAdapter
    {
        public List<Fragment> Fragments;

        /// <summary>
        /// The default empty tag matches no case and leaves only the six common pages.
        /// </summary>
        public PagerAdapter(FragmentManager fragMng, string tag = "") : base(fragMng)
        {
            // Each fragment is given its own index in Fragments as its constructor argument.
            Fragments = new List<Fragment>
            {
                new Frag_Info(0),
                new Frag_Monitoring(1),
                new Frag_DynamicMonitoring(2),
                new Frag_AdjustRange(3),
                new Frag_AdjustCurr(4),
                new Frag_Options(5)
            };

            // Unknown tags add nothing. Page counts: "MST" and "RP2000" give 7, "RP2001Gen2" gives
            // 12, and "RP2002or2003Gen2" gives 11, since it lacks only Frag_TotalizationSPT.
            switch (tag)
            {
                case "MST":
                    Fragments.Add(new Frag_SetupMSTSensor(6));
                    break;
                case "RP2000":
                    Fragments.Add(new Frag_AdjustPressure(6));
                    break;
                case "RP2001Gen2":
                    Fragments.Add(new Frag_AdjustPressure(6));
                    Fragments.Add(new Frag_LinearizationSPT(7));
                    Fragments.Add(new Frag_TransferTableSPT(8));
                    Fragments.Add(new Frag_DisplaySPT(9));
                    Fragments.Add(new Frag_UserUnits(10));
                    Fragments.Add(new Frag_TotalizationSPT(11));
                    break;
                case "RP2002or2003Gen2":
                    Fragments.Add(new Frag_AdjustPressure(6));
                    Fragments.Add(new Frag_LinearizationSPT(7));
                    Fragments.Add(new Frag_TransferTableSPT(8));
                    Fragments.Add(new Frag_DisplaySPT(9));
                    Fragments.Add(new Frag_UserUnits(10));
                    break;
            }
        }

        public override int Count => Fragments.Count;

        /// <summary>
        /// No bounds check: a position at or above Count makes the List indexer throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public override Fragment GetItem(int position)
        {
            return Fragments[position];
        }
    }
}
