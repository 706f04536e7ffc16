using TagConverterDll.Interfaces;
using System;
using System.Windows.Forms;
namespace TagConverterDll
{
    /// <summary>
    /// Subclasses must carry a Converter attribute, or reading Id throws every time it is read.
    /// </summary>
    public abstract class ConverterBase : IConverter
    {
        /// <summary>
        /// <para>設定を読み込む。　　　</para>
        /// <para>最初に一回とダイアログを</para>
        /// <para>開くたびに呼ばれる　　　</para>
        /// </summary>
        public abstract ERROR_CODE LoadData();

        /// <summary>
        /// スレッドの実行
        /// ユーザインターフェイスの起動
        /// </summary>
        public abstract void ThreadStart();

        /// <summary>
        /// 変換処理
        /// </summary>
        public abstract bool Convert();

        /// <summary>
        /// 1ファイル変換処理
        /// </summary>
        /// <param name="srcfile">入力ファイル名</param>
        /// <param name="outfile">出力ファイル名</param>
        public abstract void ConvertCore(string srcfile, string outfile);

        /// <summary>
        /// ConvertタブプレートのGUI要素を持つコントロール
        /// </summary>
        public abstract ITCPlugin TabPage { get; }

        // <summary>
        // ConvertタブプレートのGUI要素を持つコントロール
        // (シンプル表示用)
        // </summary>
        public abstract ITCPlugin TabPageCore { get; }

        /// <summary>
        ///変換処理ID (CLSID, Class IDから取得)
        /// </summary>
        public Guid Id
        {
            // The attribute is looked up again on every read; nothing is cached.
            get
            {
                // Only the concrete class's own attribute is read; inherit false ignores one
                // placed on a base converter.
                object[] attributes = GetType().GetCustomAttributes(typeof(Converter), false);
                // Exactly one attribute is required; zero, or more if the attribute allows
                // multiples, throws.
                if (attributes.Length == 1)
                {
                    return ((Converter)attributes[0]).Id;
                }
                else
                    throw new Exception("Missing Converter Attribute");
            }
        }
    }
}
