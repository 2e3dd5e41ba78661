/*
 * Server-side template record with Id, name and nullable sequence, kept apart from the database
 * entity of the same name.
 */
namespace DynamicTemplateMaker.Logic.Dtos
{
    public class Template
    {
        public int Id { get; set; }
        private string _Name;
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        private int? _Sequence;
        public int? Sequence
        {
            get { return _Sequence; }
            set { _Sequence = value; }
        }
    }
}
