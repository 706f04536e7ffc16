using System;
using System.Windows.Forms;
using System.Drawing;

namespace Extension.Windows.Forms
{
    /// <summary>
    /// TreeView whose state images act as three-state checkboxes: index 0 unchecked, 1 checked, 2
    /// mixed, 3 disabled.
    /// </summary>
    class TreeViewEx : TreeView
    {
        public delegate void CheckStateChanged(TreeViewEx treeViewEx, CheckStateEventArgs e);

        public class CheckStateEventArgs : EventArgs
        {
            public CheckStateEventArgs(TreeNode treeNode)
            {
                this.Node = treeNode;
            }
                        
            public TreeNode Node
            {
                get;
                private set;
            }
        }

        #region Ereignis OnCheckStateChanged hinzufügen
        /// <summary>
        /// OnCheckStateChanged Ereignis
        /// </summary>
        public event CheckStateChanged OnCheckStateChanged;
        #endregion

        #region Konstruktor

        /// <summary>
        /// Konstruktor.
        /// </summary>
        public TreeViewEx()
        {
            //Fügt der ImageList die StateImages hinzu.
            StateImageList = new ImageList();
            
            //Erzeugt alle benötigten Bitmaps für die verschiedenen VisualStyles.
            System.Windows.Forms.VisualStyles.CheckBoxState[] vsCheckBoxStates 
                = new System.Windows.Forms.VisualStyles.CheckBoxState[]{
                System.Windows.Forms.VisualStyles.CheckBoxState.UncheckedNormal,
                System.Windows.Forms.VisualStyles.CheckBoxState.CheckedNormal,
                System.Windows.Forms.VisualStyles.CheckBoxState.MixedNormal,
                System.Windows.Forms.VisualStyles.CheckBoxState.UncheckedDisabled};
            // The array order fixes the image indexes used throughout this class, so reordering it
            // changes what every StateImageIndex means.
            foreach (var vsCheckBoxState in vsCheckBoxStates)
            {
                // Drawn at y 2 inside a 16x16 bitmap so the 13-pixel box sits roughly centred
                // vertically.
                using (Bitmap bitmap = new Bitmap(16, 16))
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    //Zeichnet das BitMap.
                    CheckBoxRenderer.DrawCheckBox(graphics, new Point(0, 2), vsCheckBoxState);
                    //Fügt die ImageList einen Klon der erzeugten Bitmap hinzu.
                    StateImageList.Images.Add((Bitmap)bitmap.Clone());
                }
            }
        }
        #endregion

        #region Eigenschaften

        /// <summary>
        /// In diesem TreeNode wurde ein MouseDown Event ausgelöst.
        /// </summary>
        private TreeNode MouseDownNode
        {
            // Remembers the node whose state image got the mouse down, so a toggle needs press and
            // release on the same checkbox.
            get;
            set;
        }

        #endregion

        #region alle überschriebenen Methoden

        /// <summary>
        /// Methode OnMouseDown
        /// </summary>
        /// <param name="e">MouseEventArgs.</param>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            
            // Only a press on the state image is recorded; a press elsewhere clears any earlier
            // node.
            TreeViewHitTestInfo treeViewHitTestInfo = this.HitTest(e.Location);
            MouseDownNode = null;
            if (treeViewHitTestInfo.Node != null)
            {
                if (treeViewHitTestInfo.Location == TreeViewHitTestLocations.StateImage)
                {
                    //Mouse down auf einen StateImage.
                    MouseDownNode = treeViewHitTestInfo.Node;
                }
            }
            
            base.OnMouseDown(e);
        }

        /// <summary>
        /// Methode OnMouseUp
        /// </summary>
        /// <param name="e">MouseEventArgs.</param>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            TreeViewHitTestInfo treeViewHitTestInfo = this.HitTest(e.Location);
            if (treeViewHitTestInfo.Node != null)
            {
                // Requiring the same node on down and up avoids toggling when the user drags off
                // one checkbox onto another.
                if (treeViewHitTestInfo.Location == TreeViewHitTestLocations.StateImage
                 && MouseDownNode == treeViewHitTestInfo.Node)
                {
                    //Mouse up auf einen StateImage und MouseDown vorher auf den selben treeViewHitTestInfo.Node.
                    
                    this.BeginUpdate();
                    
                    // Index -1 means no state image yet and is treated as unchecked; index 3
                    // matches no case, so disabled nodes stay unchanged.
                    switch (treeViewHitTestInfo.Node.StateImageIndex)
                    {
                        case -1:
                        case 0:
                            //unchecked zu checked
                            ChangeNodeStateImageIndex(treeViewHitTestInfo.Node, 1);
                            break;
                        case 1:
                            //checked zu unchecked
                            ChangeNodeStateImageIndex(treeViewHitTestInfo.Node, 0);
                            break;
                        case 2:
                            //MixedNormal zu checked; MixedNormal soll nach dem anklicken checked sein.
                            ChangeNodeStateImageIndex(treeViewHitTestInfo.Node, 1);
                            break;
                    }

                    //Wird für alle im TreeNode enthaltene TreeNodes StateImageIndex einstellen. Ausnahme ist der Disabled StateImage.
                    if (treeViewHitTestInfo.Node.StateImageIndex != 3)
                    {
                        //Über den neuen StateImageIndex informieren.
                        ChangedParentStateImage(treeViewHitTestInfo.Node, treeViewHitTestInfo.Node.StateImageIndex);
                        //An alle im treeNode enthaltenen TreeNodes die Information geben, dass der StateImageIndex geändert wurde.
                        ChangeChildrenStateImage(treeViewHitTestInfo.Node, treeViewHitTestInfo.Node.StateImageIndex);
                    }
                    
                    // Pairs with BeginUpdate above so the whole cascade repaints once.
                    EndUpdate();
                }
            }
            
            base.OnMouseUp(e);
        }
        #endregion

        #region lokale Methoden
        /// <summary>
        /// Über eine Zustandsänderung des StateImage informieren.
        /// </summary>
        /// <param name="treeNode">TreeNode von welchem der StateImage geändert wird.</param>
        /// <param name="stateImageIndex">Neuer StateImage.</param>
        private void ChangedParentStateImage(TreeNode treeNode, int stateImageIndex)
        {
            //Das Parent vom TreeNode holen
            treeNode = treeNode.Parent;
            
            if (treeNode == null)
            {
                //Ende
                return;
            }

            // If any sibling differs, this parent and every ancestor become mixed and the walk
            // stops; otherwise the parent takes the new state and the check repeats one level up.
            foreach (TreeNode subTreeNode in treeNode.Nodes)
            {
                // A disabled sibling (3) always differs from 0 or 1, so its parent can never
                // become fully checked or unchecked.
                if (subTreeNode.StateImageIndex != stateImageIndex)
                {
                    //Jemand hat NICHT den richtigen StateImage
                    ChangeNodeStateImageIndex(treeNode, 2);
                    treeNode = treeNode.Parent;
                    while(treeNode != null)
                    {
                        //Alle Parents mit MixedNormal versehen
                        ChangeNodeStateImageIndex(treeNode, 2);
                        treeNode = treeNode.Parent;
                    }
                    //alles auf MixedNormal gesetzt => Ende.
                    return;
                }
            }

            //Alle haben den neune StateImage
            ChangeNodeStateImageIndex(treeNode, stateImageIndex);
            //Auf die Zustandsänderung beim Parent prüfen.
            ChangedParentStateImage(treeNode, stateImageIndex);
        }

        /// <summary>
        /// Die Zustandsänderung des StateImage an alle im TreeNode enthaltene Objekte propagieren.
        /// </summary>
        /// <param name="parent">TreeNode in diesem der StateImage geändert wird.</param>
        /// <param name="stateImageIndex">Neuer StateImage.</param>
        private void ChangeChildrenStateImage(TreeNode parent, int stateImageIndex)
        {
            // Recurses depth first over the whole subtree; disabled children are left alone but
            // their own children are still changed.
            foreach (TreeNode tn in parent.Nodes)
            {
                ChangeNodeStateImageIndex(tn, stateImageIndex);
                ChangeChildrenStateImage(tn, stateImageIndex);
            }
        }

        /// <summary>
        /// Einen neuen StateImageIndex auf dem treeNode einstellen.
        /// </summary>
        /// <param name="treeNode">TreeNode dessen StateImageIndex gesetzt werden soll.</param>
        /// <param name="stateImageIndex">Neuer StateImageIndex.</param>
        private void ChangeNodeStateImageIndex(TreeNode treeNode, int stateImageIndex)
        {
            // Raising the event only on a real change keeps handlers from firing for nodes already
            // in that state.
            if (treeNode.StateImageIndex != stateImageIndex
                && treeNode.StateImageIndex != 3) //Disabled wird nicht verändert.
            {
                //Der StateImageIndex wird geändert.
                treeNode.StateImageIndex = stateImageIndex;
                //Das OnCheckStateChanged Event auslösen, wenn es hinzugefügt wurde.
                if (OnCheckStateChanged != null)
                    OnCheckStateChanged(this, new CheckStateEventArgs(treeNode));
            }
        }
        #endregion

    }
}
