/*
 * Defines a workflow sequence activity that holds three order parameters: a product number, a part
 * count and an order date. Each parameter is stored as a dependency property so it can be set or
 * bound in the workflow designer. On execution it prints the parameters to the console and then
 * hands control to the base sequence, which runs its child activities.
 */
using System;
using System.Workflow.Activities;
using System.Workflow.ComponentModel;

namespace NorthwindActivities
{
    public class ProductOrderActivity : SequenceActivity
    {
        /// <summary>
        /// Registering with the owner type makes the workflow runtime keep the value per activity
        /// instance, and the CLR property below reads and writes only through this field.
        /// </summary>
        public static DependencyProperty ProductNumberProperty = DependencyProperty.Register("ProductNumber", typeof(string), typeof(ProductOrderActivity));
        [System.ComponentModel.Description("Ürün Numarası"), System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible), System.ComponentModel.Category("Sipariş Parametreleri"), System.ComponentModel.Browsable(true)]
        public string ProductNumber
        {
            get
            {
                return ((string)(base.GetValue(ProductOrderActivity.ProductNumberProperty)));
            }
            set
            {
                base.SetValue(ProductOrderActivity.ProductNumberProperty, value);
            }
        }

        public static DependencyProperty PartCountProperty = DependencyProperty.Register("PartCount", typeof(int), typeof(ProductOrderActivity));
        [System.ComponentModel.Category("Sipariş Parametreleri"), System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible), System.ComponentModel.Description("Parça sayısı"), System.ComponentModel.Browsable(true)]
        public int PartCount
        {
            get
            {
                return ((int)(base.GetValue(ProductOrderActivity.PartCountProperty)));
            }
            set
            {
                base.SetValue(ProductOrderActivity.PartCountProperty, value);
            }
        }

        public static DependencyProperty OrderDateProperty = DependencyProperty.Register("OrderDate", typeof(DateTime), typeof(ProductOrderActivity));
        [System.ComponentModel.Browsable(true), System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible), System.ComponentModel.Category("Sipariş Parametreleri"), System.ComponentModel.Description("Sipariş Tarihi")]
        public DateTime OrderDate
        {
            get
            {
                // Convert.ToDateTime turns a null stored value into DateTime.MinValue instead of
                // throwing, unlike the direct casts used by the other getters.
                return Convert.ToDateTime(base.GetValue(ProductOrderActivity.OrderDateProperty));
            }
            set
            {
                base.SetValue(ProductOrderActivity.OrderDateProperty, value);
            }
        }

        protected override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            Console.WriteLine("{0} numaralı üründen {1} adet sipariş işlemi...", this.ProductNumber, this.PartCount.ToString());
            Console.WriteLine("{0}  tarihine kadar sipariş edilmelidir.", this.OrderDate.ToShortDateString());
            // The console lines are written once, before the base sequence schedules any child;
            // its returned status becomes this activity's status.
            return base.Execute(executionContext);
        }
    }
}
