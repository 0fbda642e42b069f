/*
 * A Prism event whose payload is a read-only licence snapshot: the constructor fixes every value,
 * so each subscriber sees exactly what the publisher passed.
 */
using System;
using Prism.Events;

namespace LorreVel.Shared.Events
{
    /// <summary>
    /// It has no members of its own; PubSubEvent supplies Subscribe and Publish.
    /// </summary>
    public class ApplicationLicenseInfoChanged : PubSubEvent<ApplicationLicenseInfo>
    {
    }

    public class ApplicationLicenseInfo
    {
        public ApplicationLicenseInfo(string licenseId, string key, bool isValid, DateTime? expires, bool isTrial)
        {
            this.LicenseId = licenseId;
            this.Key = key;
            this.IsValid = isValid;
            this.Expires = expires;
            this.IsTrial = isTrial;
        }

        public string LicenseId { get; }
        public string Key { get; }
        public bool IsValid { get; }
        public DateTime? Expires { get; }
        public bool IsTrial { get; }
    }
}
