/*
 * Carries a section as sent by the template service: Id, name, text content and a nullable
 * sequence; the download code reads Id, Name and Content.
 */
namespace DynamicTemplateMaker.Logic.Dtos
{
    public class Section
    {
        public int Id { get; set; }
        private string _Name;
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        private string _Content;
        public string Content
        {
            get { return _Content; }
            set { _Content = value; }
        }
        private int? _Sequence;
        public int? Sequence
        {
            get { return _Sequence; }
            set { _Sequence = value; }
        }
    }
}
