/*
 * Lets a TypeDescriptor consumer such as a property grid show named values that have no backing
 * object. Each descriptor reports itself as a writable string property that cannot be reset. It
 * raises the change notification whenever a value is set.
 */
namespace milavan.BIMDesign.Core.Tools
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// 自定义属性：值保存在描述符中，与组件无关（设置时组件可为 null）；Tag 附带额外信息
    /// </summary>
    public class XPropertyDescriptor : PropertyDescriptor
    {
        private object mValue;

        public XPropertyDescriptor(string name, object value, params Attribute[] attributes) : base(name, attributes)
        {
            mValue = value;
        }

        public object Tag { get; set; }

        public override Type ComponentType
        {
            get { return typeof(object); }
        }

        public override bool IsReadOnly
        {
            get { return false; }
        }

        public override Type PropertyType
        {
            // Reports string whatever was stored. A value given to the constructor as another
            // type, such as 5, is still shown through string editing, and after an edit mValue
            // holds whatever SetValue received.
            get { return typeof(string); }
        }

        public override bool CanResetValue(object component)
        {
            return false;
        }

        public override object GetValue(object component)
        {
            return mValue;
        }

        public override void ResetValue(object component)
        {
        }

        public override void SetValue(object component, object value)
        {
            mValue = value;
            // Notifies handlers registered through AddValueChanged for this component after the
            // new value is stored.
            OnValueChanged(component, EventArgs.Empty);
        }

        public override bool ShouldSerializeValue(object component)
        {
            // Returning false keeps the value out of designer serialization, and a property grid
            // does not show it as changed.
            return false;
        }
    }
}
