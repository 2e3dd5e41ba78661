/*
 * Links a section type to a section by server Ids; a null Sequence is read as 0 when saving.
 */
namespace DynamicTemplateMaker.Logic.Dtos
{
    public class SectionTypeSectionMapping
    {
        public int Id { get; set; }
        public int SectionTypeId { get; set; }
        public int SectionId { get; set; }
        private int? _Sequence;
        public int? Sequence
        {
            get { return _Sequence; }
            set { _Sequence = value; }
        }
    }
}
