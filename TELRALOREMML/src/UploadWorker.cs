/*
 * Pushes one of four operations to every node of a tree that starts at the static StartNode while
 * showing a progress dialog. Each public method sets the dialog's range from the root's child
 * count, shows it, walks the tree through a matching recursive helper that applies the operation
 * to a node before its children, and then closes the dialog. StartNode must be set before any of
 * these calls, otherwise reading ChildCount throws. All the work runs synchronously on the
 * caller's thread.
 */
using System;

namespace TELRALOR.EMML
{
    /// <summary>
    /// ノードへデータを送信する際に用いるクラス
    /// </summary>
    public class UploadWorker
    {

        /// <summary>
        /// UploadWorkerのコンストラクタ
        /// </summary>
        public UploadWorker()
        {
        }

        /// <summary>
        /// Static, so it is shared by every call and keeps its value between uploads until it is
        /// reassigned.
        /// </summary>
        private static EMNode _startNode = null;

        /// <summary>
        /// 送信対象データの始点
        /// </summary>
        public static EMNode StartNode
        {
            get
            {
                return _startNode;
            }
            set
            {
                _startNode = value;
            }
        }

        /// <summary>
        /// 確定料金公開データの送信を行います
        /// </summary>
        /// <param name="time"></param>
        public static void Upload(DateTime time)
        {
            int count = 0;

            ProgressDialog dialog = new ProgressDialog();
            dialog.Title = "確定料金公開の送信";
            dialog.Msg = "確定料金公開を送信しています";
            // A root with no children still gets Max 1, so the root's own leaf increment to 1
            // fills the bar.
            if (_startNode.ChildCount == 0)
            {
                dialog.Max = 1;
            }
            else
            {
                dialog.Max = _startNode.ChildCount;
            }
            dialog.Min = 0;
            // Show returns at once; Update forces the dialog to paint before the blocking
            // recursion keeps the thread busy.
            dialog.Show();
            dialog.Val = count;
            dialog.Update();

            // 再帰的にデータ送信
            UploadRecursive(_startNode, time, dialog, count);

            dialog.Close();

        }
        /// <summary>
        /// _count is passed by value, so each call advances only its own copy. For example, with a
        /// root that has three leaf children and Max 3, each child call shows 1, 2 and 3 in turn,
        /// and the root then sets the same value after each child returns.
        /// </summary>
        private static void UploadRecursive(EMNode node, DateTime time, ProgressDialog dialog, int _count)
        {
            // Applied to every node, inner nodes as well as leaves, with the same time.
            node.SetChargeForEMonitor(time);

            // Only the value received on entry is clamped to Max; later increments inside this
            // call are not.
            if (_count > dialog.Max)
            {
                _count = dialog.Max;
            }
            // A leaf counts itself once before its (empty) child loop.
            if (node.ChildCount == 0)
            {
                _count++;
                dialog.Val = _count;
            }

            foreach (EMNode child in node.Children)
            {
                UploadRecursive(child, time, dialog, _count);
                // The parent advances after each child returns, whatever the size of that child's
                // subtree.
                _count++;
                dialog.Val = _count;
            }
        }


        /// <summary>
        /// 確定料金公開データの送信取り消しを行います
        /// </summary>
        /// <param name="time"></param>
        public static void UploadCancel(DateTime time)
        {
            int count = 0;

            ProgressDialog dialog = new ProgressDialog();
            dialog.Title = "確定料金公開の取り消しの送信";
            dialog.Msg = "確定料金公開の取り消しを送信しています";
            // Same progress setup as Upload; an empty root still gets Max 1.
            if (_startNode.ChildCount == 0)
            {
                dialog.Max = 1;
            }
            else
            {
                dialog.Max = _startNode.ChildCount;
            }
            dialog.Min = 0;
            dialog.Show();
            dialog.Val = count;
            dialog.Update();

            // 再帰的にデータ送信
            UploadCancelRecursive(_startNode, time, dialog, count);

            dialog.Close();

        }

        /// <summary>
        /// 確定料金公開の取り消し送信のサブメソッド。
        /// ノードとその子ノードへ再帰的に取り消しを送信します。
        /// </summary>
        /// <param name="node"></param>
        /// <param name="time"></param>
        /// <param name="dialog"></param>
        /// <param name="_count"></param>
        private static void UploadCancelRecursive(EMNode node, DateTime time, ProgressDialog dialog, int _count)
        {
            // Same walk as UploadRecursive, but each node receives the cancel operation with the
            // same time.
            node.ResetChargeForEMonitor(time);

            if (_count > dialog.Max)
            {
                _count = dialog.Max;
            }
            if (node.ChildCount == 0)
            {
                _count++;
                dialog.Val = _count;
            }

            foreach (EMNode child in node.Children)
            {
                UploadCancelRecursive(child, time, dialog, _count);
                _count++;
                dialog.Val = _count;
            }
        }

        /// <summary>
        /// 積算リセットデータの送信を行います
        /// </summary>
        public static void UploadReset()
        {
            int count = 0;

            ProgressDialog dialog = new ProgressDialog();
            dialog.Title = "積算リセットの送信";
            dialog.Msg = "積算リセットを送信しています";
            // Same progress setup as Upload.
            if (_startNode.ChildCount == 0)
            {
                dialog.Max = 1;
            }
            else
            {
                dialog.Max = _startNode.ChildCount;
            }
            dialog.Min = 0;
            dialog.Show();
            dialog.Val = count;
            dialog.Update();

            UploadResetRecursive(_startNode, dialog, count);

            dialog.Close();

        }
        private static void UploadResetRecursive(EMNode node, ProgressDialog dialog, int _count)
        {
            // Every node receives the same argument 1.
            node.ResetIntegralityForEMonitor(1);

            if (_count > dialog.Max)
            {
                _count = dialog.Max;
            }
            if (node.ChildCount == 0)
            {
                _count++;
                dialog.Val = _count;
            }

            foreach (EMNode child in node.Children)
            {
                UploadResetRecursive(child, dialog, _count);
                _count++;
                dialog.Val = _count;
            }

        }


        /// <summary>
        /// 基本係数の送信（基本／昼間／夜間／休日／CO2）を行います
        /// </summary>
        /// <param name="price"></param>
        /// <param name="priceA"></param>
        /// <param name="priceB"></param>
        /// <param name="priceC"></param>
        /// <param name="co2"></param>
        public static void UploadPrice(decimal price, decimal priceA, decimal priceB, decimal priceC, decimal co2)
        {
            int count = 0;


            ProgressDialog dialog = new ProgressDialog();
            dialog.Title = "基本係数の送信";
            dialog.Msg = "基本係数を送信しています";
            // Same progress setup as Upload.
            if (_startNode.ChildCount == 0)
            {
                dialog.Max = 1;
            }
            else
            {
                dialog.Max = _startNode.ChildCount;
            }
            dialog.Min = 0;
            dialog.Show();
            dialog.Val = count;
            dialog.Update();

            UploadPriceRecursive(_startNode, price, priceA, priceB, priceC, co2, dialog, count);

            dialog.Close();
        }
        private static void UploadPriceRecursive(EMNode node, decimal price, decimal priceA, decimal priceB, decimal priceC, decimal co2, ProgressDialog dialog, int _count)
        {
            // All five coefficients are passed unchanged to every node in the tree.
            node.SetPriceDataForEMonitor(price, priceA, priceB, priceC, co2);

            if (_count > dialog.Max)
            {
                _count = dialog.Max;
            }
            if (node.ChildCount == 0)
            {
                _count++;
                dialog.Val = _count;
            }

            foreach (EMNode child in node.Children)
            {
                UploadPriceRecursive(child, price, priceA, priceB, priceC, co2, dialog, _count);
                _count++;
                dialog.Val = _count;
            }
        }
    }
}
