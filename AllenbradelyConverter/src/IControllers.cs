/*
 * Groups one controller's data: a name, a link back to its project, and three symbol tables kept
 * apart as fault, main and power-up. Every property only stores and returns its backing field,
 * with no checks, so nulls and shared references pass through unchanged.
 */
namespace AllenbradelyConverter
{
    public class IControllers : IObject
    {
        private string controllerName;
        public string ControllerName
        {
            get
            {
                return controllerName;
            }

            set
            {
                controllerName = value;
            }


        }

        private IProject project;
        public IProject Project {

            get
            {
                return project;
            }

            set
            {
                project = value;
            }

        }


        /// <summary>
        /// The three symbol tables start as null and stay so until a caller assigns them, so
        /// readers must check before use.
        /// </summary>
        private ISymbolTable controllerFault;
        public ISymbolTable ControllerFault
        {
            get
            {
                return controllerFault;
            }

            set
            {
                controllerFault = value;
            }

        }

        private ISymbolTable controllerMain;
        public ISymbolTable ControllerMain
        {
            get
            {
                return controllerMain;
            }

            set
            {
                controllerMain = value;
            }

        }

        private ISymbolTable controllerpowerUp;
        public ISymbolTable ControllerpowerUp
        {
            get
            {
                return controllerpowerUp;
            }

            set
            {
                controllerpowerUp = value;
            }

        }

    }
}
