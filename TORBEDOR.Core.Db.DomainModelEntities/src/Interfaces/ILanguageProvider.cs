namespace TORBEDOR.Core.Db.DomainModelEntities.Interfaces
{
    /// <summary>
    /// Used in ViewModel to set the currently displayed language
    /// </summary>
    public interface ILanguageProvider
    {
        string CurrentLanguage { get; }
    }
}
