namespace Welvirel.Base.Util
{
    /// <summary>
    /// Condition evaluates isTrue flag to create an boolean condition.
    /// </summary>
    public class BooleanCondition : ConditionAbs {
        public bool IsTrue {
            get { return IsConditionValid; }
            // The flag is stored in IsConditionValid, so the state machine sees it directly.
            set { IsConditionValid = value; }
        }

        public void Set()
        {
            IsTrue = true;
        }

        public void Reset()
        {
            IsTrue = false;
        }
    }
}
