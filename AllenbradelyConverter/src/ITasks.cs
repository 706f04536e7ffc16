using System.Collections.Generic;

namespace AllenbradelyConverter
{
    public class ITasks : IObject
    {
        private List<ISymbolTable> taskGeneral;
        /// <summary>
        /// MainTask is never set by the constructor, so it stays null until a main task is
        /// assigned.
        /// </summary>
        private ISymbolTable mainTask;
        private List<ISymbolTable> unscheduled;
        private IProject project;

        /// <summary>
        /// Get or set a List of all general ISymboltables stored in the IProject
        /// </summary>
        public List<ISymbolTable> TaskGeneral
        {
            get { return taskGeneral; }
            set { taskGeneral = value; }
        }
        /// <summary>
        /// Symboltable of the main task.
        /// </summary>
        public ISymbolTable MainTask
        {
            get { return mainTask; }
            set { mainTask = value; }
        }
        /// <summary>
        /// Get or set a List of all unscheduled ISymboltables stored in the IProject
        /// </summary>
        public List<ISymbolTable> Unscheduled
        {
            get { return unscheduled; }
            set { unscheduled = value; }
        }
        /// <summary>
        /// Projectdata all symboltables are connected
        /// </summary>
        public IProject Project
        {
            get { return project; }
            set { project = value; }
        }
        /// <summary>
        /// Constructor initializes the task lists
        /// </summary>
        public ITasks()
        {
            // Unscheduled goes through its setter, but TaskGeneral is set on its field directly.
            taskGeneral = new List<ISymbolTable>();
            // Both lists start out empty, so callers can add to them without a null check, unless
            // a setter later replaces a list with null.
            Unscheduled = new List<ISymbolTable>();
        }
    }
}
