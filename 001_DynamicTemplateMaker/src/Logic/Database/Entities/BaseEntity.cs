/*
 * An empty base class shared by the entity types; it adds no members.
 */
namespace DynamicTemplateMaker.Logic.Database.Entities
{
    public class BaseEntity
    {
    }
}
