/*
 * Processor record with a description, a version, code and a XAML file path. The copy constructor
 * copies all five fields. Equality compares ProcessorId only, every instance returns the same
 * hash, and ToString gives Description.
 */
namespace TORBEDOR.Core.Db.DomainModelEntities.Entities
{
    public class Processor
    {
        public Processor()
        {
        }

        public Processor(Processor processor)
        {
            ProcessorId = processor.ProcessorId;
            Description = processor.Description;
            Version = processor.Version;
            ProcessorCode = processor.ProcessorCode;
            XamlFilePath = processor.XamlFilePath;
        }
        
        public int ProcessorId { get; set; }
        public string Description { get; set; }
        public string Version { get; set; }
        public string ProcessorCode { get; set; }
        public string XamlFilePath { get; set; }

        #region toString

        public override string ToString()
        {
            return Description;
        }

        #endregion

        #region equals and hash

        public override bool Equals(object obj)
        {
            var o = obj as Processor;
            // Unsaved processors, all with the default id of 0, are equal to each other.
            return o != null && (o.ProcessorId == ProcessorId);
        }

        public override int GetHashCode()
        {
            return 1;
        }

        #endregion
    }
}
