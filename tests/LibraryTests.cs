/*
 * Integration tests for a library that maps attributed model classes to objects in a vault. Writes
 * go through the context's Add, Update, UpdateObjects and Delete, and reads go through a typed
 * set's GetByID, enumeration and Search. Tests never remove the objects they add, so assertions
 * check containment or a unique email rather than counts. Constructing a context also selects the
 * vault that sets and MPropertyInfo work on afterwards, so that choice is shared across the
 * process. Parallel runs are turned off, since one test switching vaults would change what
 * concurrent tests read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MFilesAPI;
using VaultMap.Helpers;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VaultMap.Tests
{
    /// <summary>
    /// Through MFilesContext and MFilesSet as a caller uses them: the connection string
    /// SalesContext of App.config names the vault in vaults/, with object caching on.
    /// </summary>
    public class LibraryTests
    {
        /// <summary>
        /// xUnit creates a new instance of the class for each test, so this constructor runs before
        /// every test and selects the sales vault again, even after a test switched to another
        /// vault.
        /// </summary>
        private readonly MFilesContext context = new MFilesContext("SalesContext");
        /// <summary>
        /// The set is given no context; it reads from whichever vault the most recently constructed
        /// context selected, as the vault-switching test shows.
        /// </summary>
        private readonly MFilesSet<Customer> customers = new MFilesSet<Customer>();

        /// <summary>
        /// Add returns a long, and the cast fits the model's int ObjectID. Storing the ID back on
        /// the model lets later Update, Delete and dictionary-keyed calls address the same vault
        /// object.
        /// </summary>
        private Customer AddCustomer(string name, string email = null)
        {
            var customer = new Customer { Nameortitle = name, Email = email };
            customer.ObjectID = (int)context.Add(customer);
            return customer;
        }

        /// <summary>
        /// The property ID is looked up by alias at call time, so the condition targets the
        /// PD.Email definition of whichever vault is currently selected.
        /// </summary>
        private static SearchConditions EmailIs(string email)
        {
            var condition = new SearchCondition();
            condition.ConditionType = MFConditionType.MFConditionTypeEqual;
            condition.Expression.DataPropertyValuePropertyDef = new MPropertyInfo("PD.Email").ID;
            // The value is typed as text to match the data type of the email property.
            condition.TypedValue.SetValue(MFDataType.MFDatatypeText, email);
            var conditions = new SearchConditions();
            conditions.Add(-1, condition);
            return conditions;
        }

        [Fact]
        public void Add_SavesANewObjectOfItsClassAndReturnsItsID()
        {
            long first = context.Add(new Customer { Nameortitle = "Add one" });
            long second = context.Add(new Customer { Nameortitle = "Add two" });

            Assert.True(first > 0);
            Assert.NotEqual(first, second);
            Assert.Equal("Add two", customers.GetByID(second).Nameortitle);
        }

        [Fact]
        public void GetByID_ReadsBackEveryMappedDataTypeAndTheObjectID()
        {
            // Revenue 9000000000 is above int.MaxValue (2147483647), so it only round-trips if the
            // 64-bit integer path keeps all its digits.
            var saved = new Customer
            {
                Nameortitle = "Every type", Email = "all@types.example", Notes = "line one\nline two", Employees = 42,
                Revenue = 9000000000L, DiscountRate = 0.125, Founded = new DateTime(2001, 2, 3),
                LastContact = new DateTime(2026, 12, 1, 10, 30, 0), Active = true, Country = 7, Tags = new List<int> { 3, 5 },
            };
            int id = (int)context.Add(saved);

            Customer read = customers.GetByID(id);

            Assert.Equal(id, read.ObjectID);
            Assert.Equal(saved.Nameortitle, read.Nameortitle);
            Assert.Equal(saved.Email, read.Email);
            Assert.Equal(saved.Notes, read.Notes);
            Assert.Equal(saved.Employees, read.Employees);
            Assert.Equal(saved.Revenue, read.Revenue);
            Assert.Equal(saved.DiscountRate, read.DiscountRate);
            Assert.Equal(saved.Founded, read.Founded);
            Assert.Equal(saved.LastContact, read.LastContact);
            Assert.True(read.Active);
            Assert.Equal(7, read.Country);
            Assert.Equal(new[] { 3, 5 }, read.Tags);
        }

        [Fact]
        public void GetByID_GivesTheDefaultsForAbsentValues()
        {
            // Saving through CustomerName writes only the name, which leaves every other Customer
            // property without a value on the vault object.
            int id = (int)context.Add(new CustomerName { Nameortitle = "Name only" });

            Customer read = customers.GetByID(id);

            Assert.Equal("", read.Email);
            Assert.Equal(0, read.Employees);
            Assert.Equal(0L, read.Revenue);
            Assert.Equal(0.0, read.DiscountRate);
            Assert.Equal(DateTime.MinValue, read.Founded);
            Assert.False(read.Active);
            // Country and Employees are both int, yet the expected defaults are -1 and 0. The
            // default for an absent value therefore depends on more than the C# type.
            Assert.Equal(-1, read.Country);
            // An absent multi-value property is expected to read as an empty list, not null.
            Assert.Empty(read.Tags);
        }

        [Fact]
        public void Enumeration_GivesEveryObjectOfTheModelsClassOnly()
        {
            Customer customer = AddCustomer("Enumerated customer");
            context.Add(new Supplier { Nameortitle = "Enumerated supplier" });

            // The enumeration also yields customers left by earlier tests, so the test checks
            // membership and that no object appears twice, not a total count.
            List<string> names = customers.Select(x => x.Nameortitle).ToList();

            Assert.Contains(customer.Nameortitle, names);
            Assert.DoesNotContain("Enumerated supplier", names);
            Assert.Equal(names.Count, names.Distinct().Count());
        }

        [Fact]
        public void Search_AppliesTheCallersConditionWithinTheModelsClass()
        {
            Customer match = AddCustomer("Searched", "searched@shared.example");
            AddCustomer("Not searched", "other@shared.example");
            // The supplier shares the matching email, so Assert.Single fails unless Search limits
            // results to the Customer class.
            context.Add(new Supplier { Nameortitle = "Supplier with the same email", Email = match.Email });

            List<Customer> found = customers.Search(EmailIs(match.Email)).ToList();

            Assert.Equal(match.ObjectID, Assert.Single(found).ObjectID);
        }

        [Fact]
        public void Update_SetsTheModelsValuesAndKeepsTheClassAndTheOthers()
        {
            Customer customer = AddCustomer("Before update", "kept@update.example");

            // Only the name is mapped by CustomerName. Email must survive the update, and the
            // Contains check confirms the object still enumerates as a Customer.
            context.Update(new CustomerName { ObjectID = customer.ObjectID, Nameortitle = "After update" });

            Customer read = customers.GetByID(customer.ObjectID);
            Assert.Equal("After update", read.Nameortitle);
            Assert.Equal("kept@update.example", read.Email);
            Assert.Contains(customers, x => x.ObjectID == customer.ObjectID);
        }

        [Fact]
        public void UpdateObjects_ChangesEachObjectOfTheDictionaryAndOnlyThose()
        {
            Customer first = AddCustomer("Batch one");
            Customer second = AddCustomer("Batch two");
            Customer untouched = AddCustomer("Batch untouched");
            // These values change only in memory; UpdateObjects must save them, while the
            // untouched customer keeps the 0 it was added with.
            first.Employees = 1;
            second.Employees = 2;

            context.UpdateObjects(typeof(Customer), new Dictionary<int, object> { { first.ObjectID, first }, { second.ObjectID, second } });

            Assert.Equal(1, customers.GetByID(first.ObjectID).Employees);
            Assert.Equal(2, customers.GetByID(second.ObjectID).Employees);
            Assert.Equal(0, customers.GetByID(untouched.ObjectID).Employees);
        }

        [Fact]
        public void UpdateObjects_WithAnUnknownIDFailsBeforeCheckingOut()
        {
            Customer known = AddCustomer("Batch with an unknown one");

            // ID 999999 is expected not to exist. The later Update on the known object must still
            // succeed, which shows the failed batch left it in an updatable state.
            Assert.ThrowsAny<Exception>(() => context.UpdateObjects(typeof(Customer), new Dictionary<int, object> { { known.ObjectID, known }, { 999999, new Customer() } }));

            known.Nameortitle = "Still updatable";
            context.Update(known);
            Assert.Equal("Still updatable", customers.GetByID(known.ObjectID).Nameortitle);
        }

        [Fact]
        public void Delete_DropsTheObjectOutOfEnumerationAndSearch()
        {
            Customer deleted = AddCustomer("Deleted", "deleted@delete.example");

            context.Delete(deleted);

            Assert.DoesNotContain(customers, x => x.ObjectID == deleted.ObjectID);
            Assert.Empty(customers.Search(EmailIs(deleted.Email)));
        }

        [Fact]
        public void AContextOfOtherSettings_WorksOnTheirVaultAndItsMetadata()
        {
            // The sales vault is expected to resolve PD.Email to 1001. After a purchasing context
            // is constructed, the same alias is expected to resolve to 2001.
            Assert.Equal(1001, new MPropertyInfo("PD.Email").ID);

            new MFilesContext("PurchasingContext").Add(new CustomerName { Nameortitle = "In the purchasing vault" });

            Assert.Equal(2001, new MPropertyInfo("PD.Email").ID);
            // The purchasing vault is expected to hold exactly this one customer.
            Assert.Equal("In the purchasing vault", Assert.Single(new MFilesSet<CustomerName>()).Nameortitle);
            // The bare constructor call switches back to the sales vault, so the next assertion
            // reads there and shows the purchasing object did not land in the sales vault.
            new MFilesContext("SalesContext");
            Assert.DoesNotContain(new MFilesSet<CustomerName>(), x => x.Nameortitle == "In the purchasing vault");
        }

        [Fact]
        public void ModelWithoutClassAlias_IsNeitherSavedNorRead()
        {
            var model = new WithoutClassAlias { Nameortitle = "No class" };
            var set = new MFilesSet<WithoutClassAlias>();

            Assert.Equal(-1, context.Add(model));
            Assert.Null(set.GetByID(1));
            Assert.Empty(set);
            // Search on an unmapped model is expected to give null rather than an empty sequence,
            // unlike plain enumeration.
            Assert.Null(set.Search(new SearchConditions()));
            Assert.ThrowsAny<Exception>(() => context.UpdateObjects(typeof(WithoutClassAlias), new Dictionary<int, object> { { 1, model } }));
        }

        [Fact]
        public void ObjectCaching_GivesTheCachedInstanceUntilTheObjectChanges()
        {
            Customer customer = AddCustomer("Cached");

            // The two reads of an unchanged object are expected to return the same instance. After
            // Update, the next read must return a fresh instance that carries the new name.
            Customer first = customers.GetByID(customer.ObjectID);
            Customer again = customers.GetByID(customer.ObjectID);
            customer.Nameortitle = "Changed";
            context.Update(customer);
            Customer changed = customers.GetByID(customer.ObjectID);

            Assert.Same(first, again);
            Assert.NotSame(first, changed);
            Assert.Equal("Changed", changed.Nameortitle);
        }

        [Fact]
        public void MPropertyInfo_GivesTheIDAndDataTypeOfTheAlias()
        {
            var revenue = new MPropertyInfo("PD.Revenue");

            Assert.Equal(1004, revenue.ID);
            // DataType is an int, so the enum value is cast for comparison.
            Assert.Equal((int)MFDataType.MFDatatypeInteger64, revenue.DataType);
        }
    }
}
