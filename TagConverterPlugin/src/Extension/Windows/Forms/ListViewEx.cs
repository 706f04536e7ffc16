/*
 * Gives list view items a parent and child tree and gives the view three-state check boxes.
 * ListViewItemEx holds the tree links. ListViewEx draws the check box images into its state image
 * list. A click released on an item's state image changes that item's state. The new state is
 * pushed down to every descendant and up through the ancestors, and an ancestor becomes mixed
 * wherever children differ. Each single change raises a changing event, which can alter or cancel
 * it, and then a changed event. SetSortIcon sets the sort arrows in the column header through
 * Win32 header messages.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms.VisualStyles;

namespace Extension.Windows.Forms {
    /// <summary>
    /// The tree is built by the caller setting Parent and adding to Items, and the two links are
    /// not kept in step by this class.
    /// </summary>
    class ListViewItemEx : ListViewItem {
        public ListViewItemEx() {
            Items = new List<ListViewItemEx>();
        }

        public ListViewItemEx Parent {
            get;
            set;
        }

        public List<ListViewItemEx> Items {
            get;
            private set;
        }

        /// <summary>
        /// Depth is counted by walking Parent links, so a root item is 0 and a grandchild is 2.
        /// </summary>
        public int Level {
            get {
                if ( Parent != null ) {
                    return Parent.Level + 1;
                }
                return 0;
            }
        }
    }

   
    class ListViewEx : ListView {

        /// <summary>
        /// Win32 message ids for list view and header controls: LVM_GETHEADER is 0x101F,
        /// HDM_GETITEM is 0x120B and HDM_SETITEM is 0x120C.
        /// </summary>
        public const int LVM_FIRST = 0x1000;
        public const int LVM_GETHEADER = (LVM_FIRST + 31);
        public const int HDM_FIRST = 0x1200;
        public const int HDM_GETITEM = (HDM_FIRST + 11);
        public const int HDM_SETITEM = (HDM_FIRST + 12);

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern IntPtr SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Mirrors the native header item layout, which is marshalled field by field in this order,
        /// so fields must not be reordered or removed.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct HDITEM {
            [Flags]
            public enum Mask {
                /// <summary>
                /// Tells the header control that only fmt is read or written.
                /// </summary>
                Format = 0x4
            };

            [Flags]
            public enum Format {
                SortDown = 0x0200,
                SortUp = 0x0400,
            };

            public Mask mask;
            public int cxy;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string pszText;
            public IntPtr hbm;
            public int cchTextMax;
            public Format fmt;
            public IntPtr lParam;
            public int iImage;
            public int iOrder;
            public uint type;
            public IntPtr pvFilter;
            public uint state;
        };

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern IntPtr SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, ref HDITEM lParam);

        /// <summary>
        /// Gets the header control handle and, for each column, reads its format flags, adjusts the
        /// sort arrow bits and writes them back. Every column other than columnIndex has both
        /// arrows cleared, and SortOrder.None clears them on all columns. If HDM_GETITEM returns
        /// zero for a column, the method returns and later columns stay unchanged.
        /// </summary>
        public void SetSortIcon(int columnIndex, SortOrder order) {
            IntPtr columnHeader = SendMessage(this.Handle, LVM_GETHEADER, IntPtr.Zero, IntPtr.Zero);
            for ( int columnNumber = 0; columnNumber <= this.Columns.Count - 1; columnNumber++ ) {
                IntPtr columnPtr = new IntPtr(columnNumber);
                HDITEM item = new HDITEM {
                    mask = HDITEM.Mask.Format,

                };

                if ( SendMessage(columnHeader, HDM_GETITEM, columnPtr, ref item) == IntPtr.Zero ) {
                    return;
                }

                // Example: with four columns, columnIndex 2 and Descending, columns 0, 1 and 3
                // lose both flags, and column 2 gains SortDown and loses SortUp.
                if ( order != SortOrder.None && columnNumber == columnIndex ) {
                    switch ( order ) {
                        case SortOrder.Ascending:
                            // The opposite flag is cleared first so only one arrow is ever set on
                            // the column.
                            item.fmt &= ~HDITEM.Format.SortDown;
                            item.fmt |= HDITEM.Format.SortUp;
                            break;
                        case SortOrder.Descending:
                            item.fmt &= ~HDITEM.Format.SortUp;
                            item.fmt |= HDITEM.Format.SortDown;
                            break;
                    }
                } else {
                    item.fmt &= ~(HDITEM.Format.SortDown | HDITEM.Format.SortUp);
                }

                SendMessage(columnHeader, HDM_SETITEM, columnPtr, ref item);
            }
        }

        /// <summary>
        /// The three images are added in the order unchecked, checked, mixed, so state image
        /// indexes 0, 1 and 2 mean those states in OnMouseUp and in the propagation methods.
        /// </summary>
        public ListViewEx() {
            StateImageList = new ImageList();
            CheckBoxState[] states = new[] {
                CheckBoxState.UncheckedNormal,
                CheckBoxState.CheckedNormal,
                CheckBoxState.MixedNormal
            };
            foreach ( var state in states ) {
                using ( Bitmap bitmap = new Bitmap(16, 16) )
                using ( Graphics graphics = Graphics.FromImage(bitmap) ) {
                    CheckBoxRenderer.DrawCheckBox(graphics, new Point(0, 2), state);
                    // The bitmap is cloned because the using block disposes the original once it
                    // has been drawn.
                    StateImageList.Images.Add((Bitmap)bitmap.Clone());
                }
            }
        }

        private ListViewItem MouseDownItem {
            get;
            set;
        }
        protected override void OnMouseDown(MouseEventArgs e) {
            ListViewHitTestInfo info = this.HitTest(e.Location);
            if ( info.Item != null &&
                 info.Location == ListViewHitTestLocations.StateImage ) {
                MouseDownItem = info.Item;
            }
            base.OnMouseDown(e);
        }

        /// <summary>
        /// Acts only when the button is released over an item's state image: 0 or -1 becomes 1, 1
        /// becomes 0, and 2 (mixed) becomes 1. BeginUpdate and EndUpdate hold back redrawing while
        /// a whole subtree and its ancestors change.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e) {
            ListViewHitTestInfo info = this.HitTest(e.Location);
            if ( info.Item != null &&
                 info.Location == ListViewHitTestLocations.StateImage ) {
                this.BeginUpdate();
                switch ( info.Item.StateImageIndex ) {
                        // HACK: -1でイメージがnull対策
                    case -1:
                    case 0: {
                            // These casts require every item clicked in this view to be a
                            // ListViewItemEx.
                            ChangeNodeStateImageIndex((ListViewItemEx)info.Item, 1);
                            break;
                        }
                    case 1: {
                            ChangeNodeStateImageIndex((ListViewItemEx)info.Item, 0);
                            break;
                        }
                    case 2: {
                            ChangeNodeStateImageIndex((ListViewItemEx)info.Item, 1);
                            break;
                        }
                }
                // Propagation uses the item's index after the change, which a changing handler may
                // have altered or cancelled.
                ListViewItemEx listViewItemEx = info.Item as ListViewItemEx;
                if ( listViewItemEx != null ) {
                    ChangedParentStateImage(listViewItemEx, listViewItemEx.StateImageIndex);
                    ChangeChildrenStateImage(listViewItemEx, listViewItemEx.StateImageIndex);
                }
                this.EndUpdate();
            }
            base.OnMouseUp(e);
        }

        /// <summary>
        /// Looks at the parent of the given item. If any of the parent's children differs from
        /// stateImageIndex, the parent and every ancestor above it become mixed (2). Otherwise the
        /// parent takes the same state and the check repeats one level up. Example: children A=1
        /// and B=0, and B is clicked to 1: all children are now 1, so the parent becomes 1 and its
        /// own siblings are checked next.
        /// </summary>
        private void ChangedParentStateImage(ListViewItem listViewItem, int stateImageIndex) {
            ListViewItemEx parent = listViewItem as ListViewItemEx;
            if ( parent != null ) {
                parent = parent.Parent;
            }
            if ( parent == null ) {
                return;
            }
            foreach ( ListViewItemEx childItem in parent.Items ) {
                if ( childItem.StateImageIndex != stateImageIndex ) {
                    ChangeNodeStateImageIndex(parent, 2);
                    // Once one level is mixed, each higher level must be mixed too, so they are
                    // set directly without checking siblings.
                    for ( ListViewItemEx next = parent.Parent; next != null; next = next.Parent ) {
                        ChangeNodeStateImageIndex(next, 2);
                    }
                    return;
                }
            }
            ChangeNodeStateImageIndex(parent, stateImageIndex);
            ChangedParentStateImage(parent, stateImageIndex);
        }

        /// <summary>
        /// Depth first, each descendant goes through ChangeNodeStateImageIndex, so the events fire
        /// once for each node that actually changes.
        /// </summary>
        private void ChangeChildrenStateImage(ListViewItemEx parent, int stateImageIndex) {
            foreach ( ListViewItemEx child in parent.Items ) {
                ChangeNodeStateImageIndex(child, stateImageIndex);
                ChangeChildrenStateImage(child, stateImageIndex);
            }
        }

        /// <summary>
        /// Does nothing when the state is already the target. A changing handler may replace
        /// NewState. If the handler sets NewState back to the current value, the change is dropped
        /// and no changed event fires. Any other value a handler leaves in NewState is applied as
        /// it stands.
        /// </summary>
        private void ChangeNodeStateImageIndex(ListViewItemEx listViewItemEx, int stateImageIndex) {
            if ( listViewItemEx.StateImageIndex != stateImageIndex ) {
                if ( OnCheckStateChanging != null ) {
                    CheckStateChangingEventArgs e = new CheckStateChangingEventArgs(listViewItemEx,
                                                                                    listViewItemEx.StateImageIndex,
                                                                                    stateImageIndex);
                    OnCheckStateChanging(this, e);
                    if ( e.NewState == listViewItemEx.StateImageIndex ) {
                        return;
                    }
                    stateImageIndex = e.NewState;
                }
                listViewItemEx.StateImageIndex = stateImageIndex;
                if ( OnCheckStateChanged != null ) {
                    OnCheckStateChanged(this, new CheckStateChangedEventArgs(listViewItemEx));
                }
            }
        }

        public class CheckStateChangingEventArgs : EventArgs {
            public CheckStateChangingEventArgs(ListViewItemEx listViewItemEx, int oldState, int newState) {
                Item = listViewItemEx;
                OldState = oldState;
                NewState = newState;
            }

            public ListViewItemEx Item {
                get;
                private set;
            }
            public int OldState {
                get;
                private set;
            }
            /// <summary>
            /// Writable so that a changing handler can redirect or cancel the change.
            /// </summary>
            public int NewState {
                get;
                set;
            }
        }

        public class CheckStateChangedEventArgs : EventArgs {
            public CheckStateChangedEventArgs(ListViewItemEx listViewItemEx) {
                Item = listViewItemEx;
            }

            public ListViewItemEx Item {
                get;
                private set;
            }
        }

        public delegate void CheckStateChanging(ListViewEx listViewEx, CheckStateChangingEventArgs e);
        public event CheckStateChanging OnCheckStateChanging;

        public delegate void CheckStateChanged(ListViewEx listViewEx, CheckStateChangedEventArgs e);
        public event CheckStateChanged OnCheckStateChanged;
    }
}
