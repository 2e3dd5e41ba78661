/*
 * Snapshot exchanged by Content.Backup and RestoreFromServer: whole contents of five tables plus a
 * single AppData and a single AppStatistics row.
 */
using DynamicTemplateMaker.Logic.Database.Entities;
using System.Collections.Generic;

namespace DynamicTemplateMaker.Logic
{
    public class SyncData
    {
        public IEnumerable<TemplateSection> Sections { get; set; }
        public IEnumerable<TemplateCategory> Categories { get; set; }
        public IEnumerable<Template> Templates { get; set; }
        public IEnumerable<CategorySectionMapping> CategorySectionMappings { get; set; }
        public IEnumerable<TemplateCategoryMapping> TemplateCategoryMappings { get; set; }
        public AppData AppData { get; set; }
        public AppStatistics AppStatistics { get; set; }
    }
}
