/*
 * A plain data node for the category tree. The child list is not created here, so it stays null
 * until a caller assigns one.
 */
using System.Collections.Generic;

namespace GroupS.GroupSUtility
{
    /// <summary>
    /// 分类树的节点：GroupSBindings 为下级分类
    /// </summary>
    public class GroupSBinding
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public long GroupSId { get; set; }
        public List<GroupSBinding> GroupSBindings { get; set; }
    }
}
