using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;

namespace C1.Win
{
    /// <summary>
    /// The format of a validated licence (ValidationResult.License). No licence key is held, so
    /// none is ever produced.
    /// </summary>
    internal class Format
    {
    }

    /// <summary>
    /// A licence context that carries the assembly asking for the licence.
    /// </summary>
    internal class Candidate : LicenseContext
    {
        private Assembly _callingAssembly;

        internal Candidate(Assembly callingAssembly)
        {
            _callingAssembly = callingAssembly;
        }

        internal Assembly GetCallingAssembly()
        {
            return _callingAssembly;
        }
    }

    /// <summary>
    /// Licence decisions. No licence key exists here, so every check refuses: no licence is
    /// granted, every key counts as a trial, and validation never succeeds.
    /// </summary>
    internal static class Util
    {
        internal static License GetLicenseInternal(Assembly assembly, LicenseContext context, Type type, object instance, string internalLicenseString)
        {
            return null;
        }

        internal static bool IsLicenseTrial(string licenseKey)
        {
            return true;
        }

        internal static ValidationResult Validate(Type type, object instance, string internalLicenseString)
        {
            ValidationResult result = new ValidationResult();
            result.IsValid = false;
            result.Details = "No licence.";
            return result;
        }

        internal static void ShowAboutBox(object instance)
        {
            string product = instance == null ? LicenseConstants.UnknownProduct : instance.GetType().Assembly.GetName().Name;
            MessageBox.Show(product + "\r\n" + LicenseConstants.VendorName + "\r\nNo licence.", product);
        }
    }
}
