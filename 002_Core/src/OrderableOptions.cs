using System;

namespace Core
{
    /// <summary>
    /// The option groups of an orderable item (Node.Orderable.Option and its choices): how many
    /// choices a group takes, and the tags the option views carry so that the basket can read back
    /// what was ticked.
    /// </summary>
    public static class OrderableOptions
    {
        /// <summary>
        /// mand_one_only: exactly one (min 1, max 1); opt_to_max: none up to max (max 0 = any
        /// number); mand_min_to_max: between min and max; mand_singlevalue: exactly min (min =
        /// max &gt; 1).
        /// </summary>
        public enum OptionChoiceType
        {
            mand_one_only,
            opt_to_max,
            mand_min_to_max,
            mand_singlevalue
        }

        /// <summary>Tag of an option group's layout: the group node and its choice rules.</summary>
        public class ChkOptionGroupTag
        {
            public INode node;
            public OptionChoiceType choiceType;
            public int minChoices;
            public int maxChoices;
        }

        /// <summary>
        /// Tag of one choice's check box: the choice node, whether it is ticked, and when it was
        /// last changed (milliseconds since midnight), so the oldest tick can give way.
        /// </summary>
        public class ChkOptionItemTag
        {
            public INode node;
            public bool isChecked;
            public double msSinceMidnight;
        }
    }
}
