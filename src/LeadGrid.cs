/*
 * Binds a read-only grid to a BindingSource. SetDatas replaces the whole list, and AddData appends
 * through the source, so the grid refreshes.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Sunny.UI;

namespace Obsalin
{
    // The results grid: one row a lead of Datas.
    public class LeadGrid : UIDataGridView
    {
        readonly BindingSource Source = new BindingSource();

        /// <summary>
        /// This is null until SetDatas has assigned a list.
        /// </summary>
        public List<Lead> Datas => (List<Lead>)Source.DataSource;

        public LeadGrid()
        {
            ReadOnly = true;
            AllowUserToAddRows = false;
            DataSource = Source;
        }

        public void SetDatas(List<Lead> leads) => Source.DataSource = leads;

        public void AddData(Lead lead) => Source.Add(lead);
    }
}
