using System;
using System.Collections.Generic;
using System.Web.UI;
using DotNetNuke.Entities.Modules;

namespace Valvilio.Modules.Common
{
    /// <summary>
    /// Base of the Valvilio modules: knows the module's own flag and applies its licence or trial.
    /// </summary>
    public class ValvilioModuleBase : PortalModuleBase
    {
        private const int TrialDays = 30;

        /// <summary>
        /// The module's own flag, named by the last part of the namespace of the class that derives
        /// from this one (Valvilio.Modules.StoreLocator gives StoreLocator).
        /// </summary>
        protected virtual ValvilioModuleFlags ModuleFlags
        {
            get
            {
                Type type = GetType();
                while (type.BaseType != typeof(ValvilioModuleBase))
                {
                    type = type.BaseType;
                }
                string name = type.Namespace.Substring(type.Namespace.LastIndexOf('.') + 1);
                return (ValvilioModuleFlags)Enum.Parse(typeof(ValvilioModuleFlags), name);
            }
        }

        /// <summary>
        /// Shows the module as it is when the keys grant every flag in ModuleFlags for the request's
        /// host; otherwise a notice of the trial's days left, and once the trial is over the
        /// module's content is hidden behind a notice that a licence key is needed.
        /// </summary>
        protected void UseLicense(IEnumerable<string> licenseKeys, DateTime installDate)
        {
            var license = new ValvilioLicense(Request.Url.Host, licenseKeys);
            if ((license.Modules & ModuleFlags) == ModuleFlags) return;

            int daysLeft = TrialDays - (int)(DateTime.Now - installDate).TotalDays;
            if (daysLeft > 0)
            {
                Controls.AddAt(0, new LiteralControl(String.Format(
                    "<div class=\"dnnFormMessage dnnFormWarning\">Trial version: {0} day(s) left.</div>", daysLeft)));
                return;
            }
            foreach (Control control in Controls)
            {
                control.Visible = false;
            }
            Controls.Add(new LiteralControl(
                "<div class=\"dnnFormMessage dnnFormError\">The trial has ended. A licence key is needed to use this module.</div>"));
        }
    }
}
