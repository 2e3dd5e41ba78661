/*
 * Bundles a template's Id, Name and optional Sequence with collections of SectionType and Section
 * entities, plus the SectionTypeSectionMapping and TemplateSectionTypeMapping rows.
 */
using System.Collections.Generic;
using System.Net.Http.Headers;
using System.Collections;
using DynamicTemplateMaker.Logic.Database.Entities;

namespace DynamicTemplateMaker.Logic.Dtos
{
    public class TemplatePackage
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int? Sequence { get; set; }
        public IEnumerable<SectionType> SectionTypes { get; set; }
        public IEnumerable<Section> Sections { get; set; }
        public IEnumerable<SectionTypeSectionMapping> SectionTypeSectionMappings { get; set; }
        public IEnumerable<TemplateSectionTypeMapping> TemplateSectionTypeMappings { get; set; }

    }
}
