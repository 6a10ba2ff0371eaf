/*
 * Named theme values: three shared static instances, plus a parameterless constructor and a
 * settable Name so XML serialization can write Name as an attribute. Two themes are equal when
 * their names match by ordinal comparison, so a deserialized theme equals the static instance with
 * the same name.
 */
using System.Xml;
using System.Xml.Serialization;

namespace TORBEDOR.Core.Db.DomainModelEntities.Entities
{
    [System.Serializable]
    public sealed class ApplicationTheme
    {
        public static readonly ApplicationTheme Default = new ApplicationTheme("Default");
        public static readonly ApplicationTheme HighContrast = new ApplicationTheme("HighContrast");
        /// <summary>
        /// Its name is "BlackWhite", so it equals only a theme whose Name is exactly that text.
        /// </summary>
        public static readonly ApplicationTheme BlackAndWhite = new ApplicationTheme("BlackWhite");

        public ApplicationTheme()
        {
        }

        private ApplicationTheme(string name)
        {
            Name = name;
        }

        [XmlAttribute("Name")]
        public string Name { get; set; }

        #region Overrides of Object

        public override bool Equals(object obj)
        {
            var o = obj as ApplicationTheme;
            return o != null && string.Equals(Name, o.Name);
        }

        public override string ToString()
        {
            return Name;
        }

        #endregion
    }
}
