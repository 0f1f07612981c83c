// Stand-in for DotNetNuke (the host program), not DotNetNuke itself: the provider configuration
// read from web.config and the reflection helper that builds the configured provider.
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Configuration;
using System.Linq;
using System.Xml;
using DotNetNuke.Framework.Providers;

namespace DotNetNuke.Framework
{
    public static class Reflection
    {
        /// <summary>
        /// Creates the default provider of a provider type: the class named by the namespace given
        /// and the provider's name, from the assembly given or from those already loaded.
        /// </summary>
        public static object CreateObject(string objectProviderType, string objectNamespace, string objectAssemblyName)
        {
            string typeName = objectNamespace + "." + ProviderConfiguration.GetProviderConfiguration(objectProviderType).DefaultProvider;
            Type type = String.IsNullOrEmpty(objectAssemblyName)
                ? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName)).First(t => t != null)
                : Type.GetType(typeName + ", " + objectAssemblyName, true);
            return Activator.CreateInstance(type);
        }
    }
}

namespace DotNetNuke.Framework.Providers
{
    public class Provider
    {
        public string Name { get; set; }
        public NameValueCollection Attributes { get; } = new NameValueCollection();
    }

    /// <summary>
    /// One "dotnetnuke/{type}" section of the configuration: its default provider and the
    /// attributes of each provider listed.
    /// </summary>
    public class ProviderConfiguration
    {
        public string DefaultProvider { get; set; }
        public Hashtable Providers { get; } = new Hashtable();

        public static ProviderConfiguration GetProviderConfiguration(string strProvider)
        {
            return (ProviderConfiguration)ConfigurationManager.GetSection("dotnetnuke/" + strProvider);
        }
    }

    /// <summary>
    /// Reads a section such as
    /// &lt;data defaultProvider="SqlDataProvider"&gt;&lt;providers&gt;&lt;add name="SqlDataProvider" .../&gt;&lt;/providers&gt;&lt;/data&gt;.
    /// </summary>
    public class ProviderConfigurationHandler : IConfigurationSectionHandler
    {
        public object Create(object parent, object configContext, XmlNode section)
        {
            var configuration = new ProviderConfiguration { DefaultProvider = section.Attributes["defaultProvider"].Value };
            foreach (XmlNode node in section.SelectNodes("providers/add"))
            {
                var provider = new Provider { Name = node.Attributes["name"].Value };
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    provider.Attributes.Add(attribute.Name, attribute.Value);
                }
                configuration.Providers[provider.Name] = provider;
            }
            return configuration;
        }
    }
}
