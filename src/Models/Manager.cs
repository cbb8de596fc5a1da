namespace Zodiac.Models
{
    /// <summary>
    /// A manager that staff can report to. Held in a plain List, so the properties raise no
    /// change notification.
    /// </summary>
    class Manager
    {
        public string Username { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Description { get; set; }
    }
}
