namespace DataAccess
{
    internal sealed class ContainerRule : BaseCommand
    {
        /// <summary>
        /// Rule selector used by Validate: 1 exclusion, 2 paired (the default set in the
        /// constructor), 3 required, 4 one-or-none, 5 conditional, 6 list conditional, 7
        /// first-then-none; any other value checks nothing.
        /// </summary>
        private int kind;
        /// <summary>
        /// Tag names in insertion order; index 0 is the trigger for the conditional, list
        /// conditional and first-then-none rules.
        /// </summary>
        private ObjectList3 tags = new ObjectList3();

        public ContainerRule()
        {
            this.kind = 2;
        }

        public int GetKind()
        {
            return this.kind;
        }

        public void SetKind(int kind)
        {
            this.kind = kind;
        }

        public string FirstTag()
        {
            return (string)tags[0];
        }

        public void AddTag(string tag)
        {
            // Null or empty tags are dropped, so the list holds only names that can be matched
            // against the container.
            if (!EdiHelper.IsNullOrEmpty(tag))
            {
                tags.Add((object)tag);
            }
        }

        public void Validate(FieldBase container, int segmentIndex, string segmentText, int elementPosition, int line, int column, ErrorReporter reporter)
        {
            // Without a reporter no rule is evaluated at all, since there would be nowhere to send
            // a failure.
            if (reporter == null)
            {
                return;
            }
            switch (this.kind)
            {
                case 2:
                    this.ValidatePaired(container, segmentIndex, segmentText, elementPosition, line, column, reporter);
                    break;
                case 3:
                    this.ValidateRequired(container, segmentIndex, segmentText, elementPosition, line, column, reporter);
                    break;
                case 1:
                    this.ValidateExclusion(container, segmentIndex, segmentText, elementPosition, line, column, reporter);
                    break;
                case 5:
                    this.ValidateConditional(container, segmentIndex, segmentText, elementPosition, line, column, reporter);
                    break;
                case 6:
                    this.ValidateListConditional(container, segmentIndex, segmentText, elementPosition, line, column, reporter);
                    break;
                case 4:
                    this.ValidateOneOrNone(container, segmentIndex, segmentText, elementPosition, line, column, reporter);
                    break;
                case 7:
                    this.ValidateFirstThenNone(container, segmentIndex, segmentText, elementPosition, line, column, reporter);
                    break;
                // Unknown kinds pass silently.
                default:
                    break;
            }
        }

        public EdiDocumentNode ToDocument()
        {
            ObjectList3 attrs = new ObjectList3();
            attrs.Add((object)ElementFactory.CreateAttribute("valType", this.GetKind()));
            string subjects = "";
            // Joins tags with commas and no spaces, e.g. tags N1 and N2 give subjects "N1,N2";
            // with no tags the attribute is empty.
            for (int index = 0; index < tags.Count; index++)
            {
                subjects = subjects + tags[index];
                if (index < tags.Count - 1)
                {
                    subjects = subjects + ",";
                }
            }
            attrs.Add((object)ElementFactory.CreateAttribute("subjects", subjects));
            return ElementFactory.CreateElement("relVal", attrs, "");
        }

        /// <summary>
        /// Collects every present tag and reports code 46 when two or more are present, listing all
        /// of them; zero or one present passes.
        /// </summary>
        private void ValidateOneOrNone(FieldBase container, int segmentIndex, string segmentText, int elementPosition, int line, int column, ErrorReporter reporter)
        {
            ObjectList3 present = new ObjectList3();
            int i;
            for (i = 0; i < tags.Count; i++)
            {
                string tag = (string)tags[i];
                if (IsPresent(container, tag))
                {
                    present.Add((object)tag);
                }
            }
            if (present.Count > 1)
            {
                string message = "One or None validation failed. Only one of the elements can be present or none should be present, but the following elements are present: ";
                for (i = 0; i < present.Count; i++)
                {
                    if (i > 0)
                    {
                        message += ", ";
                    }
                    message += (string)present[i];
                }
                reporter.Report(46, message, segmentIndex, segmentText, "000", "8", "I12", elementPosition, line, column);
            }
        }

        /// <summary>
        /// Does nothing unless the first tag is present; then every later tag that is also present
        /// is listed and reported with code 45. E.g. tags A, B, C with A and C present give the
        /// list "C".
        /// </summary>
        private void ValidateFirstThenNone(FieldBase container, int segmentIndex, string segmentText, int elementPosition, int line, int column, ErrorReporter reporter)
        {
            if (!IsPresent(container, FirstTag()))
            {
                return;
            }
            string list = "";
            for (int i = 1; i < tags.Count; i++)
            {
                string tag = (string)tags[i];
                if (IsPresent(container, tag))
                {
                    if (list.Length > 0)
                    {
                        list += ", ";
                    }
                    list += tag;
                }
            }
            if (list.Length > 0)
            {
                string message = "First, then None validation failed. Since element " + FirstTag() + " is present, none of these elements can be present: " + list;
                reporter.Report(45, message, segmentIndex, segmentText, "000", "8", "I12", elementPosition, line, column);
            }
        }

        /// <summary>
        /// flag stays true while every tag is present and flag2 becomes true once any one is;
        /// failure (code 40) means some but not all are present, and none present passes. E.g. tags
        /// A, B, C with only A present list "B, C".
        /// </summary>
        private void ValidatePaired(FieldBase container, int segmentIndex, string segmentText, int elementPosition, int line, int column, ErrorReporter reporter)
        {
            bool flag = true;
            bool flag2 = false;
            string text = "";
            for (int i = 0; i < tags.Count; i++)
            {
                string text2 = (string)tags[i];
                if (IsPresent(container, text2))
                {
                    flag2 = true;
                }
                else
                {
                    flag = false;
                    text += text2;
                    if (i < tags.Count - 1)
                    {
                        text += ", ";
                    }
                }
            }
            if (flag2 && !flag)
            {
                string message = "Paired rule validation failed. The following elements are missing from this container: " + text;
                reporter.Report(40, message, segmentIndex, segmentText, "000", "8", "1", elementPosition, line, column);
            }
        }

        /// <summary>
        /// Stops at the first present tag; when none is present the list holds every tag and code
        /// 41 is reported. An empty tag list also fails, because nothing can be found.
        /// </summary>
        private void ValidateRequired(FieldBase container, int segmentIndex, string segmentText, int elementPosition, int line, int column, ErrorReporter reporter)
        {
            bool found = false;
            string list = "";
            for (int i = 0; i < tags.Count; i++)
            {
                string tag = (string)tags[i];
                list += tag;
                if (i < tags.Count - 1)
                {
                    list += ", ";
                }
                if (IsPresent(container, tag))
                {
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                string message = "Required rule validation failed. At least one of the following elements must be present in this container: " + list;
                reporter.Report(41, message, segmentIndex, segmentText, "000", "8", "I9", elementPosition, line, column);
            }
        }

        /// <summary>
        /// Fails with code 42 as soon as a second present tag is seen; the message lists the tags
        /// scanned up to that point.
        /// </summary>
        private void ValidateExclusion(FieldBase container, int segmentIndex, string segmentText, int elementPosition, int line, int column, ErrorReporter reporter)
        {
            bool found = false;
            bool flag = false;
            string list = "";
            for (int i = 0; i < tags.Count; i++)
            {
                string tag = (string)tags[i];
                list += tag;
                if (i < tags.Count - 1)
                {
                    list += ", ";
                }
                if (IsPresent(container, tag))
                {
                    if (found)
                    {
                        flag = true;
                        break;
                    }
                    found = true;
                }
            }
            if (flag)
            {
                string message = "Exclusion rule validation failed. Only one of the of the following elements can be present in this container: " + list;
                reporter.Report(42, message, segmentIndex, segmentText, "000", "8", "I12", elementPosition, line, column);
            }
        }

        /// <summary>
        /// Applies only when the first tag is present; each later tag that is missing is then
        /// listed and code 43 reported. E.g. tags A, B, C with A and B present list "C".
        /// </summary>
        private void ValidateConditional(FieldBase container, int segmentIndex, string segmentText, int elementPosition, int line, int column, ErrorReporter reporter)
        {
            if (!IsPresent(container, FirstTag()))
            {
                return;
            }
            string list = "";
            for (int i = 1; i < tags.Count; i++)
            {
                string tag = (string)tags[i];
                if (!IsPresent(container, tag))
                {
                    list += tag;
                    if (i < tags.Count - 1)
                    {
                        list += ", ";
                    }
                }
            }
            if (list.Length > 0)
            {
                string message = "Conditional rule validation failed. " + FirstTag();
                message = message + " is present, but the following elements are missing from this container: " + list;
                reporter.Report(43, message, segmentIndex, segmentText, "000", "8", "I12", elementPosition, line, column);
            }
        }

        /// <summary>
        /// Applies only when the first tag is present; i counts the later tags that are present,
        /// and code 44 is reported when that count is zero. With the first tag alone in the list,
        /// its presence always triggers the report, as there is nothing else to find.
        /// </summary>
        private void ValidateListConditional(FieldBase container, int segmentIndex, string segmentText, int elementPosition, int line, int column, ErrorReporter reporter)
        {
            if (!IsPresent(container, FirstTag()))
            {
                return;
            }
            int i = 0;
            string list = "";
            for (int j = 1; j < tags.Count; j++)
            {
                string tag = (string)tags[j];
                if (IsPresent(container, tag))
                {
                    i++;
                }
                else
                {
                    list += tag;
                    if (j < tags.Count - 1)
                    {
                        list += ", ";
                    }
                }
            }
            if (i < 1)
            {
                string message = "List Conditional rule validation failed. " + FirstTag();
                message = message + " is present, but none of the following elements could be found in this container: " + list;
                reporter.Report(44, message, segmentIndex, segmentText, "000", "8", "I12", elementPosition, line, column);
            }
        }

        /// <summary>
        /// Presence is decided entirely by the container's MatchesNode for the tag.
        /// </summary>
        private bool IsPresent(FieldBase container, string tag)
        {
            return container.MatchesNode(tag);
        }
    }
}
