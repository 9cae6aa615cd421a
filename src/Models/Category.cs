/*
 * A named category with a fresh GUID Id that tools reference.
 */
namespace PersonalToolBox.Models;

public class Category
{
    public string Id { get; set; } = Guid.NewGuid().ToString();
    public string Name { get; set; } = string.Empty;
}
