/*
 * Holds an organization's identifier and display name, both fixed at construction; ToString
 * returns the name, which is what text-based displays of the object show.
 */
using System;

namespace CTIServerConfig.Models
{
    public class Organization
    {
        public Guid OrganizationID { get; private set; }
        public string OrganizationName { get; private set; }

        public Organization(Guid organizationId, string organizationName)
        {
            OrganizationID = organizationId;
            OrganizationName = organizationName;
        }

        public override string ToString()
        {
            return OrganizationName;
        }
    }
}
