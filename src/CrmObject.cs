namespace Ralviro.Crm.Tools
{
    using System;

    /// <summary>
    /// A CRM record as a list shows and sorts it: by its name. Empty stands for no record, a
    /// blank line.
    /// </summary>
    public class CrmObject
    {
        public static readonly CrmObject Empty = new CrmObject(string.Empty, Guid.Empty, string.Empty);

        private readonly string _name;

        public CrmObject(string entityName, Guid id, string name)
        {
            this.Id = id;
            _name = name ?? string.Empty;
        }

        public Guid Id { get; private set; }

        public bool IsEmpty
        {
            get { return this.Id == Guid.Empty; }
        }

        public override string ToString()
        {
            return _name;
        }
    }
}
