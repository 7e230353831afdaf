/*
 * Produces integer offsets along one axis of the drag canvas. GetCenteredOffsets starts at the
 * centred position and alternates below and above it with ever wider jumps, so offsets come out
 * nearest the centre first; GetSlotOffsets steps evenly from spacing up to where an item still
 * fits.
 */
using System.Collections.Generic;
using System.Windows;

namespace App.Views
{
    [TemplatePart(Name = "PART_DragCanvas", Type = typeof(DragCanvas))]
    [StyleTypedProperty(Property = "ItemContainerStyle", StyleTargetType = typeof(DraggableResizableItem))]
    internal sealed partial class DraggableListBox : MyData.RUI.Vue.Composants.ListBoxDragCanvasBase
    {
        private IEnumerable<int> GetCenteredOffsets(double length, double itemSize, int spacing)
        {
            var alternate = true;
            var reachedStart = false;
            var reachedEnd = false;
            // The cast applies before the division, so halving is integer: length 100 and itemSize
            // 20 give 40.
            int offset = (int)(length - itemSize) / 2;
            int step = 1;
            do
            {
                // We have run out of grid lines on this axis,
                // no need to draw anything more
                if (offset < 0)
                {
                    reachedStart = true;
                }
                else if (offset > length - itemSize)
                {
                    reachedEnd = true;
                }

                // only draw each line once, as we alternately walk out from the middle
                // along the axis
                if (alternate && !reachedEnd || !alternate && !reachedStart)
                {
                    yield return offset;
                }

                // Jumps grow by spacing each turn, so spacing 10 from 40 visits 40, 30, 50, 20,
                // 60, 10, 70, 0, 80 and stops when the next offset, -10, falls below zero.
                if (alternate)
                {
                    offset -= spacing * step;
                }
                else
                {
                    offset += spacing * step;
                }
                step++;
                alternate = !alternate;
            }
            while (!reachedStart && !reachedEnd);
        }

        private IEnumerable<int> GetSlotOffsets(int spacing, double length, double itemSize)
        {
            // Starts at spacing, not zero, and stops before length minus itemSize: spacing 10,
            // length 100 and itemSize 20 give 10 through 70.
            for (int position = spacing; position < length - itemSize; position += spacing)
            {
                yield return position;
            }
        }
    }
}
