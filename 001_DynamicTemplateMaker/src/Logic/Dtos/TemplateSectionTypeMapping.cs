/*
 * Pairs a TemplateId with a SectionTypeId, along with its own Id and an optional Sequence.
 */
namespace DynamicTemplateMaker.Logic.Dtos
{
    public class TemplateSectionTypeMapping
    {
        public int Id { get; set; }
        public int SectionTypeId { get; set; }
        public int TemplateId { get; set; }
        /// <summary>
        /// Backing field for Sequence; null when no sequence is set.
        /// </summary>
        private int? _Sequence;
        public int? Sequence {
            get
            {
                return this._Sequence;
            }
            set
            {
                this._Sequence = value;
            }
        }
    }
}
