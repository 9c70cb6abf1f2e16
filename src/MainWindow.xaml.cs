/*
 * Hosts the application's main window, where a navigation view picks one of twelve pages to show
 * in a frame and a menu routes tagged items to importers, exports, window management, settings
 * windows and help. Each page is built the first time its item is selected and is then kept in its
 * own field, and currentPage records the one last navigated to. refreshMainWindowPage reloads the
 * current page's data and drops every other kept page, so the next selection of any of them builds
 * it again from current data. The constructor registers the window and its Window menu with the
 * shared @global object and may switch to demo data before the first page is selected.
 */
using System;
using System.Data.Common;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows;
using Microsoft.Win32;
using MessageBox = System.Windows.MessageBox;


namespace Caldelix
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Kept page instances, one for each navigation tag. Each stays null until its tag is first
        /// selected, and refreshMainWindowPage sets it back to null unless it is the current page.
        /// </summary>
        PageActivitySummary theActivitySummaryPage = null;
        PageGraph theGraphPage = null;
        PageHoldingByDate theHoldingByDatePage = null;
        PageHoldingByPosition theHoldingByPosition = null;
        PagePerformancePortfolio thePerformancePortfolioPage = null;
        PagePerformanceClass thePerformanceClassPage = null;
        PagePerformanceEquityOverBenchmark thePerformanceEquityOverBenchmarkPage = null;
        PagePerformanceEquityOverSector thePerformanceEquityOverSectorPage = null;
        PagePerformanceDiversification thePerformanceDiversificationPage = null;

		recapScreen.pageRecapYear theRecapYearPage = null;
		recapScreen.PageRecapMonth theRecapMonthPage = null;

		Global.PageWelcome theWelcomePage = null;

		/// <summary>
		/// The page most recently navigated to. refreshMainWindowPage keeps only this page and
		/// calls its reloadControllerData.
		/// </summary>
		mainWindowPageClass currentPage = null;

		public MainWindow()
        {
            StyleManager.ApplicationTheme = new MaterialTheme();
            InitializeComponent();

			@global.theWindowMenuManager.addMenuReference(menuWindow);

			@global.theMainWindow = this;
			// When the database holds no data, the application turns on demo mode and switches
			// databases. The title is set only after that possible switch.
			if (@global.appDB.isDatabasePopulated() == false)
			{
				@global.appDB.isDemo = true;
				@global.g_useDemoWhenDbEmpty = true;
				@global.processDatabaseSwitchToFromDemo(isCalledFromMainWindowInitialize: true);
			}

			@global.setApplicationTitle();

			// Setting SelectedItem is what shows the first page: it goes through
			// navigationMenu_selectionChanged like any user selection.
			this.navigationView.SelectedItem = navigationItem_Welcome;
		}

		/// <summary>
		/// Maps the selected item's Tag string to a page, creates the page on first use, navigates
		/// the frame to it and records it as currentPage. A null selection does nothing. An
		/// unmatched tag leaves the frame and currentPage as they were, but it still clears the
		/// Excel grid and resets the cursor.
		/// </summary>
		private void navigationMenu_selectionChanged(object sender, SelectionChangedEventArgs e)
		{
			try
			{
                RadNavigationView navigationView = (RadNavigationView)sender;

				RadNavigationViewItem selectedItem = (RadNavigationViewItem)navigationView.SelectedItem;
                if (selectedItem != null)
                {
					// Excel export is tied to one grid. It is cleared on every switch and enabled
					// again only in the holding-by-date case, the only page here that exposes
					// theGrid.
					@global.radGridView_currentWindow = null;
					this.menuItem_exportExcel.IsEnabled = false;

                    // The wait cursor covers page construction, which can be slow the first time.
                    // It is reset after the switch, or when the switch fails.
                    Mouse.OverrideCursor = Cursors.Wait;

					switch (selectedItem.Tag as string)
                    {
						case "welcome":
							if (theWelcomePage == null)
							{
								theWelcomePage = new Global.PageWelcome();
							}
							mainFrame.Navigate(theWelcomePage);
							currentPage = theWelcomePage;

							break;

						case "summary_year":
							if (theRecapYearPage == null)
							{
								theRecapYearPage = new recapScreen.pageRecapYear();
							}
							mainFrame.Navigate(theRecapYearPage);
							currentPage = theRecapYearPage;

							break;

						case "summary_month":
							if (theRecapMonthPage == null)
							{
								theRecapMonthPage = new recapScreen.PageRecapMonth();
							}
							mainFrame.Navigate(theRecapMonthPage);
							currentPage = theRecapMonthPage;

							break;

                        case "activity":
                            if (theActivitySummaryPage == null)
                            {
                                theActivitySummaryPage = new PageActivitySummary();
                            }
                            mainFrame.Navigate(theActivitySummaryPage);
							currentPage = theActivitySummaryPage;

							break;

                        case "holding_date":
                            if (theHoldingByDatePage == null)
                            {
                                theHoldingByDatePage = new PageHoldingByDate();
                            }
							// The grid reference is read after the page exists, so theGrid is
							// already built. The Excel menu item later exports this grid through
							// @global.radGridView_currentWindow.
							@global.radGridView_currentWindow = theHoldingByDatePage.theGrid;
							this.menuItem_exportExcel.IsEnabled = true;

							mainFrame.Navigate(theHoldingByDatePage);
							currentPage = theHoldingByDatePage;

							break;

                        case "holding_position":
                            if (theHoldingByPosition == null)
                            {
                                theHoldingByPosition = new PageHoldingByPosition();
                            }
                            mainFrame.Navigate(theHoldingByPosition);
							currentPage = theHoldingByPosition;

							break;

                        case "performance_portfolio":
                            if (thePerformancePortfolioPage == null)
							{
								thePerformancePortfolioPage = new PagePerformancePortfolio();
							}
							mainFrame.Navigate(thePerformancePortfolioPage);
							currentPage = thePerformancePortfolioPage;

							break;

                        case "performance_class":
                            if (thePerformanceClassPage == null)
							{
								thePerformanceClassPage = new PagePerformanceClass();
							}
							mainFrame.Navigate(thePerformanceClassPage);
							currentPage = thePerformanceClassPage;

							break;

                        case "performance_equityBenchmark":
                            if (thePerformanceEquityOverBenchmarkPage == null)
							{
                                thePerformanceEquityOverBenchmarkPage = new PagePerformanceEquityOverBenchmark();
							}
							mainFrame.Navigate(thePerformanceEquityOverBenchmarkPage);
							currentPage = thePerformanceEquityOverBenchmarkPage;

							break;

						case "performance_equitySector":
							if (thePerformanceEquityOverSectorPage == null)
							{
								thePerformanceEquityOverSectorPage = new PagePerformanceEquityOverSector();
							}
							mainFrame.Navigate(thePerformanceEquityOverSectorPage);
							currentPage = thePerformanceEquityOverSectorPage;

							break;

						case "performance_diversification":
							if (thePerformanceDiversificationPage == null)
							{
								thePerformanceDiversificationPage = new PagePerformanceDiversification();
							}
							mainFrame.Navigate(thePerformanceDiversificationPage);
							currentPage = thePerformanceDiversificationPage;

							break;


						case "graph":
                            if (theGraphPage == null)
							{
								theGraphPage = new PageGraph();
							}
							mainFrame.Navigate(theGraphPage);
							currentPage = theGraphPage;

							break;

                    }
					
					Mouse.OverrideCursor = null;

				}
			}
			catch (Exception ex)
            {
                // A failure while building a page or navigating is logged instead of escaping the
                // event handler. The cursor is cleared first so the wait cursor does not stay on.
                Mouse.OverrideCursor = null;
                @global.logError("navigationMenu_selectionChanged:" + ex.Message, true);
            }
        }

		/// <summary>
		/// Dispatches every tagged menu item by its tag in lower case. File entries import or
		/// export, Window entries act on the shared window manager or on all RadWindows, Settings
		/// entries open a non-modal window registered with the window menu manager, and Help
		/// entries open the manual, the log or the about box. A null or unmatched tag becomes an
		/// exception that the catch logs, so a mistagged item shows up in the error log instead of
		/// doing nothing silently.
		/// </summary>
		private void menu_itemClick(object sender, RadRoutedEventArgs e)
		{
			try
			{
				RadMenuItem menuItem = e.Source as RadMenuItem;

				var thisTag = menuItem.Tag;
				if (thisTag != null)
				{
					string theTag = thisTag.ToString();
					// Matching ignores case because the tag is lowered first, so every case label
					// must be written in lower case to ever match.
					switch (theTag.ToLower())
					{
						///*** File ***///
						case "quit":
							this.Close();

							break;

						case "import_tdameritrade":
							// Each import case builds an importer on @global.appDB and calls
							// startImport. The three cases differ only in the importer class they
							// use.
							tdAmeritradeImporter theTDAmeritradeImporter = new tdAmeritradeImporter(@global.appDB);
							theTDAmeritradeImporter.startImport();

							break;

						case "import_merrill":
							fileImporter theImporter = new fileImporter(@global.appDB);
							theImporter.startImport();

							break;
						case "import_quicken":
							xmlImporter theQuickenImporter = new xmlImporter(@global.appDB);
							theQuickenImporter.startImport();
							break;

						case "exportpdf":
							// The capture covers whatever the frame is currently showing. The
							// as-cast yields null when that content is not a UIElement.
							UIElement theCurrentPage = mainFrame.Content as UIElement;
							// The capture is written as a PNG named screenshot.png on the user's
							// desktop.
							Uri theScreenshotFileName = new System.Uri(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), "screenshot.png"));
							@global.CaptureScreen(theCurrentPage, theScreenshotFileName);

							break;


						case "exportexcel":
							// Exports the grid recorded by the last page switch. The menu item is
							// enabled only while that grid is set, which happens on the
							// holding-by-date page.
							@global.exportGridToExcel(@global.radGridView_currentWindow);
							break;

						///*** Window ***///
						case "cascadeall":
							// Cascading goes through the application's window manager, while the
							// other Window actions call RadWindowManager.Current directly on all
							// RadWindows.
							@global.theWindowMenuManager.cascadeWindows();
							break;
						case "restoreall":
							RadWindowManager.Current.NormalAllWindows();
							break;
						case "minimizeall":
							RadWindowManager.Current.MinimizeAllWindows();
							break;
						case "maximizeall":
							RadWindowManager.Current.MaximizeAllWindows();
							break;
						case "closeall":
							RadWindowManager.Current.CloseAllWindows();
							break;

						///*** Settings ***///
						case "setting_databaseoption":
							// Each settings case follows the same steps: it creates the window,
							// registers it with the window menu manager and then shows it without
							// blocking the main window.
							WindowSettingDatabaseOption theWindow_setting_databaseoption = new WindowSettingDatabaseOption();
							@global.theWindowMenuManager.addWindow(theWindow_setting_databaseoption);

							theWindow_setting_databaseoption.Show();

							break;
						case "setting_investmentinfo":
							WindowSettingInvestmentInfo theWindow_setting_investmentinfo = new WindowSettingInvestmentInfo();
							@global.theWindowMenuManager.addWindow(theWindow_setting_investmentinfo);

							theWindow_setting_investmentinfo.Show();

							break;
						case "setting_costentry":
							WindowSettingCostEntry theWindow_setting_costentry = new WindowSettingCostEntry();
							@global.theWindowMenuManager.addWindow(theWindow_setting_costentry);

							theWindow_setting_costentry.Show();

							break;
						case "setting_cashadjustment":
							WindowSettingCashAdjustment theWindow_setting_cashadjustment = new WindowSettingCashAdjustment();
							@global.theWindowMenuManager.addWindow(theWindow_setting_cashadjustment);

							theWindow_setting_cashadjustment.Show();

							break;
						case "setting_linkedpricing":
							WindowSettingLinkedPricing theWindow_setting_linkedpricing = new WindowSettingLinkedPricing();
							@global.theWindowMenuManager.addWindow(theWindow_setting_linkedpricing);

							theWindow_setting_linkedpricing.Show();

							break;
						case "setting_benchmark":
							WindowSettingBenchmark theWindow_setting_benchmark = new WindowSettingBenchmark();
							@global.theWindowMenuManager.addWindow(theWindow_setting_benchmark);

							theWindow_setting_benchmark.Show();

							break;
						case "setting_riskoptions":
							WindowSettingRiskOption theWindow_setting_riskoption = new WindowSettingRiskOption();
							@global.theWindowMenuManager.addWindow(theWindow_setting_riskoption);

							theWindow_setting_riskoption.Show();

							break;
						case "setting_valueatcost":
							WindowSettingValueAtCost theWindow_setting_valueatcost = new WindowSettingValueAtCost();
							@global.theWindowMenuManager.addWindow(theWindow_setting_valueatcost);

							theWindow_setting_valueatcost.Show();

							break;


						///*** Help ***///
						case "help_online":
							ProcessStartInfo sInfo = new ProcessStartInfo("https://vendor.example/caldelix-manual-overview/");
							// UseShellExecute has to be true so the shell opens the address with
							// its associated handler. Without it, .NET Core and later try to start
							// the address as an executable and fail.
							sInfo.UseShellExecute = true;
							Process.Start(sInfo);

							break;

						case "help_viewlog":
							@global.appDB.saveErrorLog();

							// The wait cursor covers only the construction of the log control. It
							// is reset before the window is shown, or when the construction fails.
							Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

							UserControlLog theUCLog = new UserControlLog();
							RadWindow theWindow_setting_log = new RadWindow()
							{
								Width = 1200,
								Height = 700,
								Content = theUCLog,
								Header = "Error and Activity Log",
								WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner
							};
							Mouse.OverrideCursor = null;

							theWindow_setting_log.Show();

							// Unlike the settings windows, the log window is registered after it
							// is shown.
							@global.theWindowMenuManager.addWindow(theWindow_setting_log);

							break;

						case "help_about":
							RadWindow theWindowAbout = new Global.WindowAbout();
							@global.theWindowMenuManager.addWindow(theWindowAbout);

							theWindowAbout.Show();

							break;

						default:
                            // Any tag that starts with "window:" is passed whole, in its original
                            // case, to selectTheWindow. Any other unmatched tag is treated as an
                            // error.
                            if (theTag.ToLower().StartsWith("window:"))
                            {
								@global.theWindowMenuManager.selectTheWindow(theTag);
							} else
                            {
                                throw new Exception(nameof(menu_itemClick) + ":the tag '" + theTag + " for menu " + menuItem.Header + " is not supported in the switch statement.");
                            }

							break;
					}
				}
				else
				{
					throw new Exception(nameof(menu_itemClick) + ":the tag on menu " + menuItem.Header + " is null.");
				}
			}
			catch (Exception ex)
			{
				// Cleared here as well because the view-log case sets a wait cursor and may throw
				// before it resets it.
				Mouse.OverrideCursor = null;
				@global.logError(nameof(menu_itemClick), ex);
			}
		}

		/// <summary>
		/// Reloads the visible page in place and discards every other kept page, so each one is
		/// rebuilt with fresh data the next time it is selected. What is kept is decided by
		/// reference comparison with currentPage. When currentPage is null, nothing is reloaded and
		/// every field ends up null. currentPage itself is never cleared, so it still points at the
		/// single page that was kept.
		/// </summary>
		public void refreshMainWindowPage()
		{
			if (currentPage != null)
			{
				currentPage.reloadControllerData();
			}

			if (currentPage != theActivitySummaryPage)
			{
				theActivitySummaryPage = null;
			}

			if (currentPage != theGraphPage)
			{
				theGraphPage = null;
			}

			if (currentPage != theHoldingByDatePage)
			{
				theHoldingByDatePage = null;
			}

			if (currentPage != theHoldingByPosition)
			{
				theHoldingByPosition = null;
			}

			if (currentPage != thePerformancePortfolioPage)
			{
				thePerformancePortfolioPage = null; 
			}

			if (currentPage != thePerformanceClassPage)
			{
				thePerformanceClassPage = null; 
			}

			if (currentPage != thePerformanceEquityOverBenchmarkPage)
			{
				thePerformanceEquityOverBenchmarkPage = null; 
			}

			if (currentPage != thePerformanceEquityOverSectorPage)
			{
				thePerformanceEquityOverSectorPage = null;
			}

			if (currentPage != thePerformanceDiversificationPage)
			{
				thePerformanceDiversificationPage = null;
			}

			if (currentPage != theRecapYearPage)
			{
				theRecapYearPage = null;
			}

			if (currentPage != theRecapMonthPage)
			{
				theRecapMonthPage = null;
			}

			if (currentPage != theWelcomePage)
			{
				theWelcomePage = null;
			}
		}


	}
}
