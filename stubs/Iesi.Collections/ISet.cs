// Stand-in for the non-generic Iesi.Collections.ISet of the old Iesi.Collections 1.x-3.x, which NuGet no
// longer serves (4.x has only generic sets). The type system only passes such a set through; nothing
// calls a member of it. Built as Iesi.Collections.Stub so that it never clashes with the real
// Iesi.Collections 4 that NHibernate loads.
using System.Collections;

namespace Iesi.Collections
{
    public interface ISet : ICollection
    {
    }
}
