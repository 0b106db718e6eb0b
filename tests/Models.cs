/*
 * Models map C# properties to vault metadata through attributes. ClassAlias names the vault class,
 * PropertyAlias a property definition, and PropertyOption.ObjectID marks the property that
 * receives the object's ID, which the tests expect to be filled on read.
 */
using System;
using System.Collections.Generic;
using VaultMap.Attributes;

namespace VaultMap.Tests
{
    // The models as Get-VaultModels writes them for the vault in vaults/.
    public class BaseModel
    {
        /// <summary>
        /// Every model inherits the name mapping, so even models with no other properties save and
        /// read a name.
        /// </summary>
        [PropertyAlias("PD.NameOrTitle")]
        public string Nameortitle { get; set; }
    }

    [ClassAlias("CL.Customer")]
    public class Customer : BaseModel
    {
        [PropertyOption(PropertyOption.ObjectID)]
        public int ObjectID { get; set; }

        [PropertyAlias("PD.Email")]
        public string Email { get; set; }

        [PropertyAlias("PD.Notes")]
        public string Notes { get; set; }

        [PropertyAlias("PD.Employees")]
        public int Employees { get; set; }

        [PropertyAlias("PD.Revenue")]
        public long Revenue { get; set; }

        [PropertyAlias("PD.DiscountRate")]
        public double DiscountRate { get; set; }

        [PropertyAlias("PD.Founded")]
        public DateTime Founded { get; set; }

        [PropertyAlias("PD.LastContact")]
        public DateTime LastContact { get; set; }

        [PropertyAlias("PD.Active")]
        public bool Active { get; set; }

        [PropertyAlias("PD.Country")]
        public int Country { get; set; }

        [PropertyAlias("PD.Tags")]
        public List<int> Tags { get; set; }
    }

    /// <summary>
    /// Supplier uses a different class alias than Customer, which the tests use to check that sets
    /// and searches stay within one class.
    /// </summary>
    [ClassAlias("CL.Supplier")]
    public class Supplier : BaseModel
    {
        [PropertyOption(PropertyOption.ObjectID)]
        public int ObjectID { get; set; }

        [PropertyAlias("PD.Email")]
        public string Email { get; set; }
    }

    /// <summary>
    /// The customer class mapped with its name only, so its other properties stay as they are.
    /// </summary>
    [ClassAlias("CL.Customer")]
    public class CustomerName : BaseModel
    {
        [PropertyOption(PropertyOption.ObjectID)]
        public int ObjectID { get; set; }
    }

    /// <summary>
    /// With no ClassAlias, the tests expect Add to return -1, reads to give nothing and batch
    /// updates to throw.
    /// </summary>
    public class WithoutClassAlias : BaseModel
    {
        [PropertyOption(PropertyOption.ObjectID)]
        public int ObjectID { get; set; }
    }
}
