/*
 * Turns a phrase from the private-search screen into a DuckDuckGo query URL and opens it in a
 * browser. Both commands log a Google Analytics click event and then pass the phrase to
 * MakeSearch. The two events differ only in their label: one is for typed input, the other for the
 * search button. MakeSearch encodes the phrase and launches the browser on a background task.
 * Errors are logged rather than rethrown.
 */
using Priroto.ModelHelper;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using GalveVel.ModelHelper;
using GalveVel.Models;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;


using Priroto.EllaLio;
using Priroto.EllaLio.Helper;
using Priroto.EllaLio.Model;
using System.Linq.Expressions;
using Constants = GalveVel.ModelHelper.Constants;
using Helper = GalveVel.ModelHelper.Helper;

namespace GalveVel.ViewModels
{
    internal class PrivateSearchViewModel : BaseViewModel
    {
        /// <summary>
        /// Builds a new ProtectionContent on every read, pairing this screen's purchase parameter
        /// with the get-protection-back parameter and a true flag.
        /// </summary>
        public GalveVel.Models.ProtectionContent ParamUrl
        {
            get
            {
                return new GalveVel.Models.ProtectionContent(GalveVel.ModelHelper.Constants.PurchaseURLParams.PrivateSearchScreen, GalveVel.ModelHelper.Constants.PurchaseURLParams.GetProtectionBack, true);
            }
        }
        private GoogleAnalyticsHelper gaHelper = new GoogleAnalyticsHelper();

        #region CommandMapping

        /// <summary>
        /// Each read returns a new command; it logs the search_query_input label before searching.
        /// </summary>
        public DelegateCommand<string> PrivateSearchCommand
        {
            get
            {
                return new DelegateCommand<string>(PrivateSearchFunctionality);
            }
        }

        /// <summary>
        /// Follows the same search path as PrivateSearchCommand but is logged with the
        /// search_privately label.
        /// </summary>
        public DelegateCommand<string> PrivateSearchButtonCommand
        {
            get
            {
                return new DelegateCommand<string>(PrivateSearchButtonFunctionality);
            }
        }
        #endregion

        #region Private Methods
        private void MakeSearch(string searchQuery)
        {
            try
            {
                string urlParam = "https://duckduckgo.com/?q=";
                // Null or empty input yields the bare query URL. Otherwise the phrase is
                // URL-encoded, so "a b&c" becomes "a+b%26c" and cannot split the query string.
                searchQuery = string.IsNullOrEmpty(searchQuery) ? string.Empty : HttpUtility.UrlEncode(searchQuery);
                EllaLioHelper ellaLioHelper = new EllaLioHelper();
                // The browser launch runs off the calling thread. Exceptions inside the task never
                // reach the outer catch, so the task logs its own as warnings.
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        ellaLioHelper.LaunchBrowserForSearch(urlParam + searchQuery);
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteLogEntries(ex, "PrivateSearchViewModel => MakeSearch - Task", "Warning");
                    }
                });
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "PrivateSearchViewModel => MakeSearch", "Error");
            }

        }

        private void PrivateSearchFunctionality(string searchQuery)
        {
            try
            {
                gaHelper.EventActionCallout(Constants.GAConfig.EventScreen.PrivateSearch, Constants.GAConfig.EventCategory.Screen, Constants.GAConfig.EventAction.General_Click, Constants.GAConfig.EventLabel.search_query_input, string.Empty, new Dictionary<string, string>());
                MakeSearch(searchQuery);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "PrivateSearchView => PrivateSearchFunctionality", "Error");
            }
        }
        private void PrivateSearchButtonFunctionality(string searchQuery)
        {
            try
            {
                gaHelper.EventActionCallout(Constants.GAConfig.EventScreen.PrivateSearch, Constants.GAConfig.EventCategory.Screen, Constants.GAConfig.EventAction.General_Click, Constants.GAConfig.EventLabel.search_privately, string.Empty, new Dictionary<string, string>());
                MakeSearch(searchQuery);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "PrivateSearchView => PrivateSearchFunctionality", "Error");
            }
        }
        #endregion

    }
}
