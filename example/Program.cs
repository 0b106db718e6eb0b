/*
 * Walks a customer through the generated repository and context, printing all customers after each
 * step. It adds two customers, reads them all and then one by ID, and searches on a property
 * condition. It then updates one customer, updates two in a single context call and deletes one.
 * The steps depend on each other, since every later call finds an object by the ObjectID that Add
 * returned.
 */
using System;
using System.Collections.Generic;
using Example.VaultModels;
using Example.VaultRepositories;
using MFilesAPI;

namespace Example
{
    /// <summary>
    /// Uses the models, context, repositories and MProperties that Get-VaultModels writes into this
    /// project; run Get-VaultModels on it first (see README.md).
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            using (var customers = new CustomerRepository())
            {
                var contoso = new Customer { Nameortitle = "Contoso", Email = "info@contoso.example", Employees = 120, Revenue = 5000000000, DiscountRate = 0.05, Founded = new DateTime(1998, 4, 1), Active = true, Country = 3, Tags = new List<int> { 1, 2 } };
                // Add's result is stored back on the model because GetByID, Update and Delete
                // below find the object by ObjectID.
                contoso.ObjectID = (int)customers.Add(contoso);
                var fabrikam = new Customer { Nameortitle = "Fabrikam", Email = "hello@fabrikam.example", Employees = 15, Country = 5 };
                fabrikam.ObjectID = (int)customers.Add(fabrikam);
                Console.WriteLine($"Added: {contoso.Nameortitle} as {contoso.ObjectID}, {fabrikam.Nameortitle} as {fabrikam.ObjectID}");

                Print("All customers", customers.GetAll());

                Print("By ID " + contoso.ObjectID, new[] { customers.GetByID(contoso.ObjectID) });

                // Of the two customers added above, only Contoso (120 employees) meets this
                // condition; Fabrikam has 15.
                var moreThan100Employees = new SearchCondition();
                moreThan100Employees.ConditionType = MFConditionType.MFConditionTypeGreaterThan;
                moreThan100Employees.Expression.DataPropertyValuePropertyDef = MProperties.Employees.ID;
                // The data type comes from the generated MProperties entry, so the value is typed
                // like the Employees property.
                moreThan100Employees.TypedValue.SetValue((MFDataType)MProperties.Employees.DataType, 100);
                var searchConditions = new SearchConditions();
                // Index -1 appends the condition to the collection.
                searchConditions.Add(-1, moreThan100Employees);
                Print("Search: more than 100 employees", customers.Search(searchConditions));

                fabrikam.Email = "sales@fabrikam.example";
                customers.Update(fabrikam);
                Print("Updated", new[] { customers.GetByID(fabrikam.ObjectID) });

                // These changes exist only on the in-memory models until the context call below
                // sends both, keyed by ObjectID, in one UpdateObjects call.
                contoso.Active = false;
                fabrikam.Active = false;
                using (var context = new SalesContext())
                {
                    context.UpdateObjects(typeof(Customer), new Dictionary<int, object> { { contoso.ObjectID, contoso }, { fabrikam.ObjectID, fabrikam } });
                }
                Print("Both updated at once", customers.GetAll());

                // Delete is given the whole model, not only its ID.
                customers.Delete(contoso);
                Print("After deleting " + contoso.Nameortitle, customers.GetAll());
            }
        }

        static void Print(string step, IEnumerable<Customer> found)
        {
            Console.WriteLine(step + ":");
            foreach (var customer in found)
            {
                Console.WriteLine($"  {customer.ObjectID} {customer.Nameortitle}: {customer.Email}, {customer.Employees} employees, revenue {customer.Revenue}, discount {customer.DiscountRate}, founded {customer.Founded:yyyy-MM-dd}, active {customer.Active}, country {customer.Country}, tags [{string.Join(", ", customer.Tags)}]");
            }
        }
    }
}
