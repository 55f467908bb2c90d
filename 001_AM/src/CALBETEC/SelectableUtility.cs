/*
 * Extension methods that wire explicit keyboard or gamepad navigation between Unity UI Selectables
 * in sequence order. Each method copies an element's Navigation struct, edits it, and assigns it
 * back, because changes to the copy alone would not reach the element. Neighbour indexes go
 * through GetIndex, which either clamps to the ends or wraps around. Grid navigation first links
 * left and right across the whole sequence, then splits it into rows and links up and down by
 * column.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

namespace CALBETEC
{
    public static class SelectableUtility
    {
        /// <summary>
        /// If wrap mode is 'Clamp', both wrap ends (left and right side) will clamp their values.
        /// If wrap mode is 'Repeat', both wrap ends will wrap together.
        /// </summary>
        public enum SelectionWrapMode
        {
            /// <summary>
            /// With Clamp an end element points to itself, so pressing past the edge keeps focus in
            /// place.
            /// </summary>
            Clamp,
            Repeat
        }
        
        /// <summary>
        /// Sets the horizontal navigation of the selectables.
        /// </summary>
        public static void SetHorizontalNavigation(this IEnumerable<Selectable> selectables, SelectionWrapMode wrapMode = SelectionWrapMode.Clamp, int offset = 1)
        {
            // The sequence is counted and indexed again for every element, so it must give the
            // same items in the same order each time it is enumerated.
            var len = selectables.Count();
            selectables.AsIndexed().ForEach(x =>
            {
                var nav = x.value.navigation;
                nav.mode = Navigation.Mode.Explicit;
                // With 4 items and offset 1, item 0 gets left = Clamp(-1,0,3) = item 0 under
                // Clamp, but Repeat(-1,4) = item 3 under Repeat.
                nav.selectOnLeft = selectables.ElementAt(GetIndex(x.index - offset, len, wrapMode));
                nav.selectOnRight = selectables.ElementAt(GetIndex(x.index + offset, len, wrapMode));
                x.value.navigation = nav;
            });
        }
        
        /// <summary>
        /// Sets the vertical navigation of the selectables.
        /// </summary>
        public static void SetVerticalNavigation(this IEnumerable<Selectable> selectables, SelectionWrapMode wrapMode = SelectionWrapMode.Repeat, int offset = 1)
        {
            var len = selectables.Count();
            selectables.AsIndexed().ForEach(x =>
            {
                var nav = x.value.navigation;
                nav.mode = Navigation.Mode.Explicit;
                // Vertical lists wrap by default: with 3 items, up from item 0 goes to item 2 and
                // down from item 2 goes to item 0.
                nav.selectOnUp = selectables.ElementAt(GetIndex(x.index - offset, len, wrapMode));
                nav.selectOnDown = selectables.ElementAt(GetIndex(x.index + offset, len, wrapMode));
                x.value.navigation = nav;
            });
        }
        
        /// <summary>
        /// Horizontal navigation travels through every element on each row before proceeding to next row.
        /// </summary>
        public static void SetGridNavigationSideToSide(this IEnumerable<Selectable> selectables, int verticalOffset, SelectionWrapMode wrapMode = SelectionWrapMode.Clamp)
        {
            // Left and right run across the whole sequence, so under Clamp the last item of one
            // row leads right to the first item of the next.
            SetHorizontalNavigation(selectables, wrapMode);
            
            var chunk = selectables.Chunk(verticalOffset).ToArray();
            var chunkCount = chunk.Length;
            // With a single row only the left and right links are set, and up and down keep
            // whatever they held before.
            if (chunkCount <= 1) return;
            
            chunk.ForEach((horizontals, vi) =>
            {
                horizontals.ForEach((hElm, hi) =>
                {
                    var nav = hElm.navigation;
                    nav.mode = Navigation.Mode.Explicit;
                    var upArray = chunk.ElementAtOrDefault(GetIndex(vi - 1, chunkCount, wrapMode));
                    // With 5 items and verticalOffset 2, the rows are [0,1],[2,3],[4]. Down from
                    // item 3 finds no index 1 in the last row and takes its last item, 4. Under
                    // Clamp, up from item 1 stays in row 0 and points to item 1 itself.
                    nav.selectOnUp = upArray?.ElementAtOrDefault(hi) ?? upArray?.LastOrDefault();
                    var downArray = chunk.ElementAtOrDefault(GetIndex(vi + 1, chunkCount, wrapMode));
                    nav.selectOnDown = downArray?.ElementAtOrDefault(hi) ?? downArray?.LastOrDefault();
                    hElm.navigation = nav;
                });
            });
        }
        
        /// <summary>
        /// Every direction is cleared while the mode stays Explicit, so none of these items moves
        /// focus by direction.
        /// </summary>
        public static void SetCleanNavigation(this IEnumerable<Selectable> selectables)
        {
            var len = selectables.Count();
            selectables.AsIndexed().ForEach(x =>
            {
                var nav = x.value.navigation;
                nav.mode = Navigation.Mode.Explicit;
                nav.selectOnLeft = null;
                nav.selectOnRight = null;
                nav.selectOnUp = null;
                nav.selectOnDown = null;
                x.value.navigation = nav;
            });
        }
        
        /// <summary>
        /// Mathf.Repeat gives a non-negative remainder: Repeat(5,4) is 1 and Repeat(-1,4) is 3. An
        /// empty sequence never gets here, because there is no element to iterate.
        /// </summary>
        private static int GetIndex(int i, int len, SelectionWrapMode mode)
        {
            return mode switch
            {
                SelectionWrapMode.Clamp => Mathf.Clamp(i, 0, len - 1),
                _ => (int) Mathf.Repeat(i, len)
            };
        }
    }
}
