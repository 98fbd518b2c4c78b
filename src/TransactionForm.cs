/*
 * Shows a table of transactions in a read-only grid, refreshes each row's status in the background
 * by asking the owning main form for the current state, and lets the user export the grid to an
 * Excel workbook. The constructor stores the table and the main form. Load binds the table,
 * renames the columns by position and starts a worker thread that walks the rows once. The grid
 * columns are expected in the order number, date/time, transaction id, amount, status, bank, and
 * both the refresh and the export read cells by these positions.
 */
using System;
using System.Data;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace ComWriter
{
	public partial class TransactionForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Owning form, used here only to query a transaction's state by its id.
		/// </summary>
		private mainForm mainForm;
		public DataGridView dataGridView1;
        /// <summary>
        /// Table passed to the constructor; it becomes the grid's data source on Load, so the grid
        /// shows exactly its rows.
        /// </summary>
        public DataTable dtTransaction = null;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem exportToExcelMenuItem;
        private SaveFileDialog saveFileDialogDoc;

		public TransactionForm(DataTable dt, mainForm mainForm)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Only stored here; binding waits until Load, after the designer has created the grid.
			dtTransaction = dt;
			this.mainForm = mainForm;
		}
		
		private void transactionForm_Load(object sender, System.EventArgs e)
		{
     
			dataGridView1.DataSource = dtTransaction;
            // Columns are addressed by index, so the table needs at least six columns in the order
            // the headers below assume.
            dataGridView1.Columns[1].Width = 150;

            dataGridView1.Columns[0].HeaderText = "Номер";
            dataGridView1.Columns[1].HeaderText = "Дата/Время";
            dataGridView1.Columns[2].HeaderText = "Транзакция";
            dataGridView1.Columns[3].HeaderText = "Сумма транзакции";
            dataGridView1.Columns[4].HeaderText = "Статус";
			dataGridView1.Columns[5].HeaderText = "Банк";
			// After a 1.5 s pause the worker visits each row once. A row is refreshed only if its
			// bank cell matches one of three known values and its status is not that bank's final
			// value. The new state comes from the matching main-form method, looked up by the
			// transaction id in column 2. Rows of any other bank are left as they are.
			Thread s = new Thread(() =>
			{
				Thread.Sleep(1500);
				try
				{
					for (int i = 0; i < dataGridView1.Rows.Count; i++)
					{
						if (dataGridView1.Rows[i].Cells[5].Value.ToString() == "Тинькофф")
						{
							if (dataGridView1.Rows[i].Cells[4].Value.ToString() != "CONFIRMED")
							{
								string state = this.mainForm.GetState(dataGridView1.Rows[i].Cells[2].Value.ToString());
								// An empty answer is retried: i-- cancels the loop's increment, so
								// after a 100 ms pause the same row is asked again. For example,
								// row 3 stays at 3 until a non-empty state arrives.
								if (state == "")
								{
									Thread.Sleep(100);
									i--;
                                    continue;
								}
								// Invoke runs the write on the grid's UI thread and waits for it
								// to finish, so the captured i still points at this row when the
								// delegate runs.
								dataGridView1.Invoke(new MethodInvoker(() =>
								{
									dataGridView1.Rows[i].Cells[4].Value = state;
								}));
							}
						}
						else if (dataGridView1.Rows[i].Cells[5].Value.ToString() == "Райффайзен")
						{
							// The same pattern as the first bank, with SUCCESS as the final
							// status; the third branch below uses ACCEPTED.
							if (dataGridView1.Rows[i].Cells[4].Value.ToString() != "SUCCESS")
							{
								string state = this.mainForm.payment_info_raif(dataGridView1.Rows[i].Cells[2].Value.ToString());
								if (state == "")
								{
									Thread.Sleep(100);
									i--;
									continue;
								}
								dataGridView1.Invoke(new MethodInvoker(() =>
								{
									dataGridView1.Rows[i].Cells[4].Value = state;
								}));
							}
						}
                        else if (dataGridView1.Rows[i].Cells[5].Value.ToString() == "ГазПромБанк")
                        {
                            if (dataGridView1.Rows[i].Cells[4].Value.ToString() != "ACCEPTED")
                            {
                                string state = this.mainForm.qrc_status(dataGridView1.Rows[i].Cells[2].Value.ToString());
                                if (state == "")
                                {
                                    Thread.Sleep(100);
                                    i--;
                                    continue;
                                }
                                dataGridView1.Invoke(new MethodInvoker(() =>
                                {
                                    dataGridView1.Rows[i].Cells[4].Value = state;
                                }));
                            }
                        }
                    }
				}
				catch { }
			});
			s.Start();
		}

        private void exportToExcelMenuItem_Click(object sender, EventArgs e)
        {
            // Nothing is exported unless the user confirms a file name; the filter offers only
            // .xlsx.
            if (saveFileDialogDoc.ShowDialog() == DialogResult.OK)
            {
                Microsoft.Office.Interop.Excel.Application excelApp;
                // Starts Excel through COM with one new workbook, whose active sheet receives the
                // data.
                excelApp = new Microsoft.Office.Interop.Excel.Application();
                excelApp.Workbooks.Add(Type.Missing);

                Microsoft.Office.Interop.Excel.Worksheet sheet1 = (Microsoft.Office.Interop.Excel.Worksheet)excelApp.ActiveSheet;
                sheet1.Cells[1, 1] = "Номер";
                sheet1.Cells[1, 2] = "Сумма";
                sheet1.Cells[1, 3] = "Время";
                sheet1.Cells[1, 4] = "Transaction_ID";
                sheet1.Cells[1, 5] = "Банк";
                sheet1.Cells[1, 6] = "Статус";
                // Header row 1 gets a grey fill and black borders on all four edges for each of
                // the six columns.
                for (int i = 1; i <= 6; i++)
                {
                    sheet1.Cells[1, i].Interior.Color = Color.Gainsboro;

                    sheet1.Cells[1, i].Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlEdgeRight].Color = Color.Black;
                    sheet1.Cells[1, i].Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlEdgeLeft].Color = Color.Black;
                    sheet1.Cells[1, i].Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlEdgeTop].Color = Color.Black;
                    sheet1.Cells[1, i].Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlEdgeBottom].Color = Color.Black;
                }
                sheet1.Cells[1, 3].EntireColumn.ColumnWidth = 20;
                sheet1.Cells[1, 4].EntireColumn.ColumnWidth = 30;
                sheet1.Cells[1, 5].EntireColumn.ColumnWidth = 20;
                sheet1.Cells[1, 6].EntireColumn.ColumnWidth = 18;
                // Data begins in sheet row 2, below the header. index - 1 is therefore the 1-based
                // running number written to column A, so the first grid row gets number 1 in sheet
                // row 2. This number is not taken from the grid's own number column.
                int index = 2;
                double summ = 0;
                for (int i = 0; i < dataGridView1.Rows.Count; i++)
                {
                    var number = (index - 1).ToString();
                    var datetime = dataGridView1.Rows[i].Cells[1].Value.ToString();
                    var sum = dataGridView1.Rows[i].Cells[3].Value.ToString().Replace(".", ",");
                    var bank = dataGridView1.Rows[i].Cells[5].Value.ToString();
                    var transaction = dataGridView1.Rows[i].Cells[2].Value.ToString();
                    var status = dataGridView1.Rows[i].Cells[4].Value.ToString();
                    summ += Convert.ToDouble(sum);
                    // The sheet order differs from the grid: A number, B amount, C date/time, D
                    // transaction id, E bank, F status.
                    sheet1.Cells[index, "A"] = number;
                    sheet1.Cells[index, "B"] = Convert.ToDouble(sum).ToString("0.00");
                    sheet1.Cells[index, "C"] = datetime;
                    sheet1.Cells[index, "D"] = transaction;
                    sheet1.Cells[index, "E"] = bank;
                    sheet1.Cells[index, "F"] = status;
                    for (int j = 1; j <= 6; j++)
                    {
                        sheet1.Cells[index, j].Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlEdgeRight].Color = Color.Black;
                        sheet1.Cells[index, j].Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlEdgeLeft].Color = Color.Black;
                        sheet1.Cells[index, j].Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlEdgeTop].Color = Color.Black;
                        sheet1.Cells[index, j].Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlEdgeBottom].Color = Color.Black;
                        sheet1.Cells[index, j].Style.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignLeft;
                    }
                    index++;
                }
                // When the grid has no rows, index is still 2, so one empty bordered row is drawn
                // under the header.
                if (index == 2) // если DataGrid состоит из одной строки с заголовками
                {
                    for (int j = 1; j <= 6; j++)
                    {
                        sheet1.Cells[index, j].Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlEdgeRight].Color = Color.Black;
                        sheet1.Cells[index, j].Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlEdgeLeft].Color = Color.Black;
                        sheet1.Cells[index, j].Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlEdgeTop].Color = Color.Black;
                        sheet1.Cells[index, j].Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlEdgeBottom].Color = Color.Black;
                        sheet1.Cells[index, j].Style.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignLeft;
                    }
                    index++;
                }
                // Saves the workbook to the chosen path, then quits the Excel instance started
                // above.
                sheet1.SaveAs(saveFileDialogDoc.FileName);
                excelApp.Quit();

            }
        }
    }
}
