/*
 * Holds one log entry: date and time text, a description and two numeric flags. Each flag also has
 * a glyph form for display, and the date has a presentation form derived from the stored
 * database-form date.
 */
namespace Caldelix
{
    public class errorLogClass
    {
        public string errorDate { get => _errorDate; set => _errorDate = value;
        }
        public string errorTime { get => _errorTime; set => _errorTime = value; }
        /// <summary>
        /// Computed on every read through global.dbDateToPresentation, so it has no setter and
        /// follows any later change to errorDate.
        /// </summary>
        public string presentationDate { get => global.dbDateToPresentation(_errorDate); }
        public string errorDescription { get => _errorDescription; set => _errorDescription = value; }
        public long isError { get => _isError; set => _isError = value; }
        /// <summary>
        /// Any nonzero value gives "X", so 1, 2 or -1 all show the same; zero shows an empty
        /// string.
        /// </summary>
        public string isErrorGlyph { get 
            { if (_isError != 0) 
                    return "X"; 
                else 
                    return ""; 
            } 
        }
        public long isInternal { get => _isInternal; set => _isInternal = value; }
        public string isInternalGlyph
        {
            get
            {
                if (_isInternal != 0)
                    return "X";
                else
                    return "";
            }
        }

        private string _errorDate = "";
        private string _errorTime = "";
        private string _errorDescription = "";
        private long _isError = 0;
        private long _isInternal = 0;


    }
}
