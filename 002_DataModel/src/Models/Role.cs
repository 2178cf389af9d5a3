/*
 * Holds a role's long and short label and its officials; the constructor starts Officials as an
 * empty list, so items can be added without a null check.
 */
using System.Collections.Generic;

namespace DataModel.Models
{
    public class Role
    {
        public Role()
        {
            this.Officials = new List< Official>();
        }

        public int Id { get; set; }

        public string RoleLong { get; set; }
        public string RoleShort { get; set; }
        public virtual ICollection< Official> Officials { get; set; }
    }
}
