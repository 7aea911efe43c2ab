/*
 * Holds the state of a reseller search: a country plus lists of chosen certifications and
 * scanners. The filters count as active when the country differs from the default passed to the
 * constructor or either list has entries. Clear restores that starting state.
 */
using System.Collections.Generic;
using System.Linq;
using MelneLin.Definitions.Types;

namespace MelneLin.ViewModels.Resellers
{
    public class SearchFilters
    {
        public SearchFilters(string defaultCountryFilterValue)
        {
            CertificationList = new List<CertificationItem>();
            Scanners = new List<ScannerItem>();
            DefaultCountryFilterValue = defaultCountryFilterValue;
            Country = defaultCountryFilterValue;
        }
        
        public string DefaultCountryFilterValue { get; }
        public string Country { get; set; }
        public List<CertificationItem> CertificationList { get; }
        public List<ScannerItem> Scanners { get; }

        public bool IsActive => IsCountryFiltered || IsCertificationListFiltered || IsScannersFiltered; 
        
        /// <summary>
        /// string != is an ordinal, case-sensitive comparison, so "germany" against a default of
        /// "Germany" counts as filtered.
        /// </summary>
        public bool IsCountryFiltered => Country != DefaultCountryFilterValue;
        
        public bool IsCertificationListFiltered => CertificationList.Any();
        
        public bool IsScannersFiltered => Scanners.Any();
        
        public void Clear()
        {
            Country = DefaultCountryFilterValue;
            CertificationList.Clear();
            Scanners.Clear();
        }
    }
}
