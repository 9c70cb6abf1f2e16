using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Caldelix
{
    /// <summary>
    /// Turns markup whose leaf elements have no closing tags into well-formed XML by inserting the
    /// missing close tags. The instance keeps state, so each one cleans a single document.
    /// </summary>
    class xmlClean
    {
        const char CHR_NEWLINE = '\n';
        const char CHR_RETURN = '\r';
        const char CHR_BRACKET_OPEN = '<';
        const char CHR_BRACKET_CLOSE = '>';
        const char CHR_SPACE = ' ';
        const char CHR_SLASH = '/';

        /// <summary>
        /// Returns the error flag together with everything produced up to that point, so a partial
        /// result still comes back on error.
        /// </summary>
        public (bool isError, string theString) doClean(string strOriginal)
        {
            var sb = new StringBuilder("");
            var strWorking = strOriginal;
            var indStart = 0;
            int charCounter;
            // Text before the first '<' is dropped. If there is no '<' at all, the whole string is
            // processed as is.
            if (!strWorking.StartsWith(CHR_BRACKET_OPEN))
            {
                indStart = strWorking.IndexOf(CHR_BRACKET_OPEN);
                if (indStart > -1)
                {
                    strWorking = strWorking.Substring(indStart, strWorking.Length - indStart);
                }
            }

            charCounter = 0;
            foreach (char theChar in strWorking)
            {
                charCounter++;
                var processTest = handleNextChar(theChar);
                if (processTest != null)
                {
                    sb.Append(processTest);
                }
                if (m_isError)
                {
                    global.logError(string.Format("{0}:error at character #{1}", "doClean", charCounter), false);
                    //hopefully the caller can print the rest of the xml - it might help debug
                    global.logError("doClean:processed xml prior to error:" + sb.ToString(), false);
                    // Stops at the first error; the holdback is still appended below.
                    break;
                }
            }
            //write out the holdback
            sb.Append(strHoldback?.ToString());
            // Whitespace and tag text still in the holdback are written out so the tail is not
            // lost.
            return (m_isError,sb.ToString());
        }
        /// <summary>
        /// Elements listed here can contain children and are kept open when a new tag starts. Any
        /// other element is treated as a leaf and closed by the next opening tag.
        /// </summary>
        string[] aryParent = { "BUYMF","BUYSTOCK","DEBTINFO","FI","FIMASSETCLASS","INCOME","INVBAL","INVBUY","INVEXPENSE","INVSTMTTRNRS","INVTRANLIST","INVTRAN",
                    "INVACCTFROM","INVSELL","INVBANKTRAN","INVPOS","INVPOSLIST","INVSTMTRS","INVSTMTMSGSRSV1","MFINFO","MFASSETCLASS","MSGSETCORE","OFX","OTHERINFO","OPTINFO","POSDEBT",
                    "POSMF","POSOTHER","POSSTOCK","SECID","SECINFO","SECLIST","SIGNONMSGSRSV1","SONRS","STATUS","SELLMF","STMTTRN","SELLSTOCK","STOCKINFO","SECLISTMSGSRSV1","TRANSFER" };
        bool isProcessingElement = false;
        StringBuilder strTag = new StringBuilder("");
        /// <summary>
        /// Holds whitespace and tag text until content arrives, so generated close tags can be
        /// inserted in front of it.
        /// </summary>
        StringBuilder strHoldback = new StringBuilder("");
        bool isClosingTag = false;
        bool m_isError = false;
        List<xmlTag> aryTag = new List<xmlTag> { };

        private string handleNextChar(char theChar)
        {
            string theString = null;
            if (isProcessingElement)
            {
                switch (theChar)
                {
                    case CHR_SLASH:
                        isClosingTag = true;
                        break;
                    case CHR_SPACE:
                    case CHR_BRACKET_CLOSE:
                        // A tag name ends at a space or '>'. For an opening tag with attributes,
                        // this runs once at the space and again at '>'.
                        var strReturn = handleTag(strTag.ToString());
                        if (strReturn != null)
                        {
                            //put it in now.
                            //the latest statment that goes in is the open tag.
                            //the write order is </a><b><c>aaa</c>
                            strHoldback.Insert(0, strReturn);
                            isProcessingElement = false;
                            strTag.Clear();
                        }
                        break;
                    default:
                        strTag.Append(theChar);
                        break;
                }
                // Tag characters, including '<', '/' and '>', are held back rather than output
                // directly.
                strHoldback.Append(theChar);
            }
            else
            {
                switch (theChar)
                {
                    case CHR_BRACKET_OPEN:
                        isProcessingElement = true;
                        strHoldback.Append(theChar);
                        break;
                    case CHR_NEWLINE:
                    case CHR_RETURN:
                        //don't output it
                        strHoldback.Append(theChar);
                        break;
                    case CHR_SPACE:
                        //don't output it
                        strHoldback.Append(theChar);
                        break;
                    // The first content character flushes the holdback (tags and whitespace)
                    // together with itself.
                    default://this occurs after a tag is processed - build up this string
                        theString = strHoldback.ToString();
                        theString += theChar.ToString();
                        strHoldback.Clear();
                        break;
                }
            }

            return theString;
        }
        private string makeCloseElement(string theTag)
        {
            return "</" + theTag + ">";
        }

        /// <summary>
        /// this function outputs the open tags in correct order
        /// </summary>
        private string handleTag(string theTag)
        {
            string strClose = null;


            if (isClosingTag)
            {
                //this deals with the problem of the uncompleted blocks.
                string workingTag = "";
                // Pops until the matching open tag is found. Each leaf passed on the way gets a
                // close tag, with inner tags written first, e.g. "</c></b>" before "</a>".
                while (workingTag != theTag)
                {
                    //check for the end of xml
                    var optTag = popLastTag();
                    if (optTag == null)
                    {
                        // Reaching an empty stack means no open tag matched the name.
                        global.logError("handleTag:couldn't find reference to previous opening of " + theTag + ",probably needs to be added to parent array", false);
                        m_isError = true;
                        break;
                    }
                    var thePoppedxmlTag = optTag.Value;
                    workingTag = thePoppedxmlTag.tag;
                    if (workingTag != theTag)
                    {
                        //need to close any open ones
                        //pop this off the last one and output an end tag
                        if (strClose != null)
                        {
                            strClose = makeCloseElement(thePoppedxmlTag.tag) + strClose;
                        }
                        else
                        {
                            strClose = makeCloseElement(thePoppedxmlTag.tag);
                        }
                    }

                }
            }
            else
            {
                //check to see if the immediate parent is a parent object
                //if it isn't, close it before opening this tag
                if (aryTag.Count > 0)
                {
                    var lastTag = aryTag[aryTag.Count - 1];
                    // Two leaf tags in a row: the earlier one has no close tag in the source, so
                    // one is supplied here.
                    if (!lastTag.isParent)
                    {
                        strClose = makeCloseElement(lastTag.tag);
                        popLastTag();
                    }
                }
                aryTag.Add(new xmlTag { tag = theTag, isParent = aryParent.Contains(theTag) });
            }
            strTag.Clear();
            isProcessingElement = false;
            isClosingTag = false;
            //When we are going to make sure we remove any extra close tags
            //Some data has extra \n. So we should never output anything that comes after the close tag.
            //these have to be removed with just the close operation.
            if (strHoldback.ToString().First() == CHR_NEWLINE && strClose != null)
            {
                strHoldback.Remove(0, 1);
            }
            return strClose;
        }
        struct xmlTag
        {
            public string tag;
            public bool isParent;
        }
        private xmlTag? popLastTag()
        {
            try
            {
                // An empty stack is returned as null so callers can detect unmatched closing tags.
                if (aryTag.Count < 1)
                {
                    return null;
                }
                var lastTag = aryTag[aryTag.Count - 1];
                aryTag.RemoveAt(aryTag.Count - 1);
                return lastTag;

            }
            catch (Exception ex)
            {
                global.logError("popLastTag", ex);
                return null;
            }
        }
    }
}
