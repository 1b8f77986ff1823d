namespace DorraRo
{
    using System.Linq;
    using System.Linq.Expressions;

    /// <summary>
    /// Helper class for ObservableBase implementation
    /// </summary>
    public static class ObservableBaseEx
    {
        #region Public Methods

        /// <summary>
        ///  Raise propertychanged event using type safe property reference
        /// </summary>
        /// <typeparam name="T">Object to observe</typeparam>
        /// <typeparam name="TProperty">Property to Observe</typeparam>
        /// <param name="observableBase">Observable object to raise</param>
        /// <param name="expression">Expression to observe for changes.</param>

        public static void RaisePropertyChanged<T, TProperty>(
             this T observableBase,
             Expression<System.Func<T, TProperty>> expression) where T : ObservableBase
        {
            observableBase.RaisePropertyChanged(observableBase.GetPropertyName(expression));
        }

        /// <summary>
        /// Extract property name from the lambda expression.
        /// </summary>
        /// <typeparam name="T">Class concerned</typeparam>
        /// <typeparam name="TProperty">Lambda property to observe</typeparam>
        /// <param name="owner">Owner object</param>
        /// <param name="expression">Expression to observe for changes.</param>
        public static string GetPropertyName<T, TProperty>(
            this T owner,
            Expression<System.Func<T, TProperty>> expression)
        {
            // A property access such as x => x.Name arrives here directly as a MemberExpression.
            var memberExpression = expression.Body as MemberExpression;

            if (memberExpression == null)
            {
                // When the lambda converts the member, for example a value-typed property typed as
                // object, the member is wrapped in a UnaryExpression.
                var ue = expression.Body as UnaryExpression;
                if (ue != null)
                {
                    memberExpression = ue.Operand as MemberExpression;
                    // Only a member access, optionally inside one conversion, is accepted; method
                    // calls and constants throw.
                    if (memberExpression == null) throw new System.NotImplementedException();
                }
                else throw new System.NotImplementedException();
            }

            // Only the last member's name is returned, so x => x.A.B yields "B".
            return memberExpression.Member.Name;
        }

        #endregion
    }
}
