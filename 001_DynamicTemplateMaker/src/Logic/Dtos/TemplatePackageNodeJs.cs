/*
 * Carries a template's Id and Name with its section types and sections only. It has no sequence or
 * mappings, and its collection properties use lowercase names.
 */
using System.Collections.Generic;
using System.Net.Http.Headers;
using System.Collections;
using DynamicTemplateMaker.Logic.Database.Entities;

namespace DynamicTemplateMaker.Logic.Dtos
{
    public class TemplatePackageNodeJs
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public IEnumerable<SectionType> sectionTypes { get; set; }
        public IEnumerable<Section> sections { get; set; }

    }
}
