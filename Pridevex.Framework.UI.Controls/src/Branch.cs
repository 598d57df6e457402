/*
 * Describes one level of a data-bound tree. DataList names the collection property whose elements
 * become nodes at this level. The values of DisplayMembers are substituted into the DisplayFormat
 * composite string, so {0} takes the first member's value. InnerBranches holds the levels nested
 * under each element, and TreeDataView walks them recursively.
 */
using System.Collections.Generic;

namespace Pridevex.Framework.UI.Controls
{
    public class Branch
    {
        private List<Branch> mInnerBranches;

        private string mDataList;

        private string mGroupBy;

        private string mValueMember;

        private string[] mDisplayMembers;

        private string mDisplayFormat;

        /// <summary>
        /// Constructor
        /// </summary>
        public Branch(string dataList, string groupBy, string valueMember, string[] displayMembers, string displayFormat)
        {
            // The list starts empty so AddSubNodes can enumerate it without a null check; a branch
            // with no inner branches ends the recursion.
            mInnerBranches = new List<Branch>();

            mDataList = dataList;

            mGroupBy = groupBy;

            mValueMember = valueMember;

            mDisplayMembers = displayMembers;

            mDisplayFormat = displayFormat;
        }

        public List<Branch> InnerBranches
        {
            get { return mInnerBranches; }
            set { mInnerBranches = value; }
        }

        public string DataList
        {
            get { return mDataList; }
            set { mDataList = value; }
        }

        public string GroupBy
        {
            get { return mGroupBy; }
            set { mGroupBy = value; }
        }

        public string ValueMember
        {
            get { return mValueMember; }
            set { mValueMember = value; }
        }

        public string[] DisplayMembers
        {
            get { return mDisplayMembers; }
            set { mDisplayMembers = value; }
        }

        public string DisplayFormat
        {
            get { return mDisplayFormat; }
            set { mDisplayFormat = value; }
        }
    }
}
