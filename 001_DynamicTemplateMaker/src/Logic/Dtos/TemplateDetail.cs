/*
 * Plain data holder for a template's Id, Sequence and Name, plus its AuthorId and AuthorName; it
 * has no behaviour.
 */
using System.Net.Http.Headers;
using DynamicTemplateMaker.Logic.Database.Entities;

namespace DynamicTemplateMaker.Logic.Dtos
{
    public class TemplateDetail
    {
        public int Id { get; set; }
        public int Sequence { get; set; }
        public string Name { get; set; }
        public int AuthorId { get; set; }
        public string AuthorName { get; set; }

    }
}
