/*
 * Gives each new instance a UniqueId from a shared static counter: the first is "%1", the next
 * "%2".
 */
namespace AllenbradelyConverter
{
    public class IObjectId
    {
        private static ulong guid = 1;

        public IObjectId()
        {
            this.uniqueId = string.Format("%{0}", guid++);
        }
        
        /// <summary>
        /// After a reset, later instances repeat ids already handed out.
        /// </summary>
        protected static void ResetUniqueID()
        {
            guid = 1;
        }

        private string uniqueId;

        public string UniqueId
        {
            get { return this.uniqueId; }
            set { this.uniqueId = value; }
        }

    }
}
