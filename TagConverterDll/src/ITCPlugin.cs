/*
 * Base user control for converter tab pages, where every conversion step is a virtual no-op that
 * reports success, so subclasses override only the steps they need. The constructor clears the
 * modified flag and then creates the component container that Dispose later releases.
 */
using DocumentFormat.OpenXml.Wordprocessing;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.Schema;
using TagConverterDll.Interfaces;

namespace TagConverterDll
{
    public class ITCPlugin : UserControl, IConverterTabPage
    {
        System.ComponentModel.IContainer components;
        bool isModified;

        public ITCPlugin()
        {
            IsModified = false;
            this.InitializeComponent();
        }
        public string Language { get; set; }

        /// <summary>
        /// Starts false, and only this class and its subclasses can set it, so callers can read the
        /// unsaved state but not reset it.
        /// </summary>
        public bool IsModified
        {
            get
            {
                return isModified;
            }
            protected set
            {
                isModified = value;
            }
        }

        public virtual bool Open(string fileName) { return true; }

        public virtual bool Save(string fileName) { return true; }

        public virtual bool Convert() { return  true; }

        public virtual void ConvertCore(string srcfile, string outfile) { }

        public virtual ERROR_CODE LoadData() { return ERROR_CODE.SUCCESS; }

        public virtual void ThreadStart() { }

        public virtual bool IsCoreFunc { set; get; }

        /// <summary>
        /// The container is released only on explicit disposal, not during finalization.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }


    }
}
