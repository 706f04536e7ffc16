namespace TagConverterDll
{
    /// <summary>
    /// A column of the tag sheet: its header text and, once placed, its letters (Id).
    /// </summary>
    public class XlsxColumn
    {
        public XlsxColumn(string text)
        {
            Text = text;
        }

        public string Id { get; set; }
        public string Text { get; private set; }
    }

    public class XlsxCell
    {
    }
}
