using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using static Caldelix.windowMenuManagerClass;

namespace Caldelix
{
    // keeps the windows menu in sync with the open windows
    public class windowMenuManagerClass
    {
        /* variables */
        // a collection of all the current windows
        // when any is added or closed, we do that same in our menu, so that they are always in sync.
        private List<windowMenuElement> colWindowMenu = new List<windowMenuElement>();

        // referencing the actual menu
        private Telerik.Windows.Controls.RadMenuItem _menuWindows = null;

        /// <summary>
        /// Must be called before addWindow, which otherwise logs an error and adds nothing to the
        /// menu or the collection.
        /// </summary>
        public void addMenuReference(RadMenuItem theMenuItem)
        {
            _menuWindows = theMenuItem;
        }

        // this method adds a window to the menu
        public void addWindow(RadWindow theNewWindow)
        {
            // Errors are logged rather than rethrown, so a failed add leaves the window open but
            // with no menu entry.
            try
            {
                // test
                if (_menuWindows == null)
                {
                    throw new Exception("the menuWindows reference has not been set");
                }

                // create a unique identifier for the window
                Guid theGuid = Guid.NewGuid();

                // create a new menu 
                RadMenuItem theNewMenu = new RadMenuItem();
                theNewMenu.Header = theNewWindow.Header;
                // The tag is "window:" plus a new Guid, so every entry is unique even when two
                // windows share a header; selectTheWindow looks windows up by this full string.
                string strTag = "window:" + theGuid.ToString();
                theNewMenu.Tag = strTag;
                // Every window added here opens centred on the screen, whatever startup location
                // the caller set.
                theNewWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;

                // add the windwo to the collection
                colWindowMenu.Add(new windowMenuElement()
                {
                    theGuid = strTag,
                    theMenu = theNewMenu,
                    theWindow = theNewWindow
                });
                // add the menu item to the windows menu
                _menuWindows.Items.Add(theNewMenu);

                // when the window is closed, remove the element from our collection
                theNewWindow.Closed += (s, e) =>
                {
                    // turn the event sender into a window
                    var theWindow = s as RadWindow;

                    // find the element
                    windowMenuElement tSearch = colWindowMenu.Find(x => x.theWindow == theWindow);

                    // if it was found, the guid will not equal ""
                    if (tSearch != null && tSearch.theGuid != "")
                    {
                        // remove the menu
                        _menuWindows.Items.Remove(tSearch.theMenu);
                        // The element is matched by window reference, not by tag, so each closed
                        // window removes only its own entry.
                        colWindowMenu.Remove(tSearch);
                    }
                };
            }
            catch (Exception e)
            {
                @global.logError("addWindow", e);
            }
        }

        // select a window
        public void selectTheWindow(string menuTag)
        {
            try
            {
                // The tag must match exactly, including the "window:" prefix that addWindow puts
                // on it.
                windowMenuElement sSearch = colWindowMenu.Find(x => x.theGuid == menuTag);
                if (sSearch == null || sSearch.theGuid == "")
                {
                    throw new Exception("a list element could not be found for menu tag " + menuTag);
                }

                // A window must be restored from Minimized before BringToFront has any visible
                // effect.
                WindowBase theWindow = sSearch.theWindow;

                // if it was minimized, set it back to normal
                if (theWindow.WindowState == WindowState.Minimized)
                {
                    theWindow.WindowState = WindowState.Normal;
                }

                // bring it to the front
                theWindow.BringToFront();
            }
            catch (Exception e)
            {
                @global.logError("selectTheWindow", e);
            }
        }

        // cascade all the windows
        public void cascadeWindows()
        {
            try
            {
                // Each window is stepped 30 to the right and 45 down from the last, with the first
                // placed at main window Top + 55 and Left + 30; for example, the third window sits
                // at Top + 145 and Left + 90.
                double dTop = @global.theMainWindow.Top + 10;
                double dLeft = @global.theMainWindow.Left;
                // Windows are cascaded in the order they were added, so the most recently opened
                // one ends up furthest down and to the right.
                foreach (var val in colWindowMenu)
                {
                    dTop = dTop + 45;
                    dLeft = dLeft + 30;
                    WindowBase theWindow = val.theWindow;

                    // if it was minimized, set it back to normal
                    if (theWindow.WindowState == WindowState.Minimized)
                    {
                        theWindow.WindowState = WindowState.Normal;
                    }

                    // bring it to the front
                    theWindow.BringToFront();
                    val.theWindow.Top = dTop;
                    val.theWindow.Left = dLeft;

                }
            }
            catch (Exception e)
            {
                @global.logError("cascadeWindows", e);
            }
        }

        // inner class
        public class windowMenuElement
        {
            /// <summary>
            /// An empty guid is treated by the lookups as not found, so theGuid must always be set
            /// to a non-empty tag.
            /// </summary>
            private string _theGuid = "";
            private RadMenuItem _theMenu = null;
            private RadWindow _theWindow = null;

            public string theGuid { get { return _theGuid; } set { _theGuid = value; } }
            public RadMenuItem theMenu { get { return _theMenu; } set { _theMenu = value; } }
            public RadWindow theWindow { get { return _theWindow; } set { _theWindow = value; } }
        }
    }
}
