/*
 * Holds a customer's contact details and renders them as readable multi-line text. Create is the
 * validated entry point: it rejects a blank or malformed email and returns an LMOptional carrying
 * either the new customer or an error message. GetCustomerDetails passes one shared list through
 * four helpers in a fixed order, each adding lines only for non-empty fields, and ToString and the
 * debugger display both reuse that text. The validation attributes take effect only when a
 * validator reads them, and the setters accept any value.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;

namespace jalvoLor;

[DebuggerDisplay("{GetDebuggerDisplay(),nq}")]
public class TWCustomer
{
    protected internal TWCustomer() { }

    private TWCustomer(string email)
    {
        Email = email;
    }

    public string? Address { get; set; }

    public string? City { get; set; }

    public string? Company { get; set; }

    public string? Country { get; set; }

    [EmailAddress]
    public string? Email { get; set; }

    public string? FirstName { get; set; }

    public string? LastName { get; set; }

    [Phone]
    public string? Phone { get; set; }

    /// <summary>
    /// RegularExpressionAttribute needs the whole value to match, so it accepts 3 to 10 letters,
    /// digits, spaces or hyphens: "12345-6789" (10 characters) passes and "12" fails.
    /// </summary>
    [RegularExpression("[A-Za-z0-9\\s-]{3,10}")]
    public string? Postcode { get; set; }

    public string? State { get; set; }

    public override string ToString()
    {
        return GetCustomerDetails();
    }

    /// <summary>
    /// The blank check runs first, so whitespace-only input gets "Email is required." rather than
    /// the format message; the last line converts the customer to LMOptional&lt;TWCustomer&gt;
    /// implicitly.
    /// </summary>
    public static LMOptional<TWCustomer> Create(string email)
    {
        if (string.IsNullOrWhiteSpace(email))
        {
            return new LMOptional<TWCustomer>("Email is required.");
        }

        if (!new EmailAddressAttribute().IsValid(email))
        {
            return new LMOptional<TWCustomer>("Email is not in a valid format.");
        }

        return new TWCustomer(email);
    }

    /// <summary>
    /// Empty fields add nothing, so a customer with no data yields an empty string; lines are
    /// joined with CRLF on every platform.
    /// </summary>
    public string GetCustomerDetails()
    {
        List<string> details = [];

        HandleFirstNLastName(this, details);
        HandleEmailAndCompanyFields(this, details);
        HandleAddressFields(this, details);
        HandlePhoneField(this, details);

        return string.Join("\r\n", details);
    }

    private static void HandlePhoneField(TWCustomer customer, List<string> details)
    {
        if (!string.IsNullOrEmpty(customer.Phone))
        {
            details.Add("Phone: " + customer.Phone);
        }
    }

    private static void HandleEmailAndCompanyFields(TWCustomer customer, List<string> details)
    {
        if (!string.IsNullOrEmpty(customer.Email))
        {
            details.Add("Email: " + customer.Email);
        }

        if (!string.IsNullOrEmpty(customer.Company))
        {
            details.Add("Company:  " + customer.Company);
        }
    }

    private static void HandleAddressFields(TWCustomer customer, List<string> details)
    {
        if (!string.IsNullOrEmpty(customer.Address))
        {
            details.Add(customer.Address);
        }

        if (!string.IsNullOrEmpty(customer.City) || !string.IsNullOrEmpty(customer.State) || !string.IsNullOrEmpty(customer.Postcode))
        {
            // Trim removes stray separators only at the ends: City "", State "TX", Postcode ""
            // gives ", TX " and then "TX", while City "Austin" with only Postcode "78701" keeps
            // the inner gap as "Austin,  78701".
            string formattedAddress = $"{customer.City}, {customer.State} {customer.Postcode}".Trim(new char[] { ' ', ',' });
            details.Add(formattedAddress);
        }

        if (!string.IsNullOrEmpty(customer.Country))
        {
            details.Add(customer.Country);
        }
    }

    private static void HandleFirstNLastName(TWCustomer customer, List<string> details)
    {
        if (!string.IsNullOrEmpty(customer.FirstName) && !string.IsNullOrEmpty(customer.LastName))
        {
            details.Add("Name: " + customer.FirstName + " " + customer.LastName);
        }
        else
        {
            if (!string.IsNullOrEmpty(customer.FirstName))
            {
                details.Add("First Name: " + customer.FirstName);
            }

            if (!string.IsNullOrEmpty(customer.LastName))
            {
                details.Add("Last Name: " + customer.LastName);
            }
        }
    }

    private string GetDebuggerDisplay()
    {
        return ToString();
    }
}
