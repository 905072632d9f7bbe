/*
 * Classifies a site URL into a deployment type by substring.
 */
using System;
using System.Linq;

namespace EvriTec.Core.Services
{
    public enum DomainType
    {
        Local,
        Dev,
        Prod,
    }
    public class Domain
    {
        public Domain(string siteUrl) 
        {
            // ".dev." is checked first, so a URL containing both markers counts as Dev, and one
            // with neither counts as Prod.
            if (siteUrl.Contains(".dev."))
                DomainType = DomainType.Dev;
            else if (siteUrl.Contains(".local."))
                DomainType = DomainType.Local;
            else
                DomainType = DomainType.Prod;
        }

        public DomainType DomainType { get; set; }
    }
}
