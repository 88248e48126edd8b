/*
 * Extension methods that bring a second Grasshopper DataTree into line with the branch and item
 * counts of a first one, plus conversions between DataTrees and nested C# lists. MatchDataTree
 * first runs MatchPath so both trees have the same number of branches. It then walks the branches
 * by index, padding short data2 branches from their last item and passing long ones through
 * TryGetIntervalData with data1's item count as the end. Both matchers return the second tree as
 * given when either tree holds no items, and the first tree is only read for its counts.
 */
using Grasshopper;
using Grasshopper.Kernel.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using Lanlalor.Tools;

namespace Lanlalor.Data
{
	public static class LanlalorDataTree
	{
        public static DataTree<T2> MatchPath<T1,T2>(this DataTree<T1> data1, DataTree<T2> data2)
        {
			// The check counts all items, so a tree whose branches are all empty also counts as
			// empty, and data2 comes back untouched.
			if (data1.AllData().Count == 0 || data2.AllData().Count == 0) { return data2; }

			var paths1 = data1.Paths;
			var paths2 = data2.Paths;

			var count1 = paths1.Count;
			var count2 = paths2.Count;

			var itemPathItem = new DataTree<T2>();

            //Count同じなら終了
            if (count1 == count2) { return data2; }

            //count1のほうが小さい場合
            if (count1 < count2)
            {
                // Trimming is by index: only data2's first count1 branches are kept, under their
                // own paths. With 2 branches in data1 and 4 in data2, paths2[0] and paths2[1]
                // survive.
                for (int i = 0; i < count1; i++)
                {
                    var path = paths2[i];
                    var list = data2.Branch(path);
                    itemPathItem.AddRange(list, path);
                }
                return itemPathItem;
            }

            // num > num2 のとき

            // 不足分
            var gap = count1 - count2;

            // Padding paths come from data2's last path by raising its final index. With last path
            // {0;2} and a gap of 2, the new branches are {0;3} and {0;4}, each holding the last
            // branch's items.
            Grasshopper.Kernel.Data.GH_Path ghPath = data2.Paths[count2 - 1];
            var length = ghPath.Indices.Length;

            //最後のBranchのデータで不足分を埋める
            List<T2> apList = new List<T2>();
            if (data2.Branch(count2 - 1).Count != 0) { apList = data2.Branch(count2 - 1);}


            for (int j = 0; j < gap; j++)
            {
                itemPathItem.AddRange(apList, ghPath.Increment(length - 1, j + 1));
            }

            // MergeTree adds data2's branches; the tree keeps its branches sorted by path, so the
            // padding paths, raised past data2's last path, come after them.
            itemPathItem.MergeTree(data2);


            return itemPathItem;
        }


        /// <summary>
        /// DataTree version of the GH_Structure matching. Padding with the last item and trimming
        /// work the same way, and data2's own branch lists are left as they are.
        /// </summary>
        public static DataTree<T2> MatchDataTree<T1,T2>(this DataTree<T1> data1, DataTree<T2> data2)
        {
            //pathを合わせる
            data2 = data1.MatchPath(data2);

            //どちらか空だったら返す
            if (data1.AllData().Count == 0 || data2.AllData().Count == 0) { return data2; }

            //入力データを調べる
            var paths1 = data1.Paths;
            var paths2 = data2.Paths;

            // The loop runs over data1's branch count and indexes data2's branches with the same
            // i. It relies on MatchPath having given data2 at least that many branches, and it
            // pairs branches by position, not by path.
            var count = paths1.Count;

            var item1 = data1.Branches;
            var item2 = data2.Branches;

            var returnList = new DataTree<T2>();

            //Pathのカウント分のぐるぐるするよ
            for (int i = 0; i < count; i++)
            {
                List<T1> item1Items = item1[i];
                List<T2> item2Items = item2[i];

                var dMinusCount = item1Items.Count - item2Items.Count;

                //data1,data2がcount数が同じならそのままreturnListに足してく
                if (dMinusCount == 0)
                {
                    returnList.AddRange(item2Items, paths2[i]);
                    continue;
                }

                // item1 > item2
                if (dMinusCount > 0)
                {
                    var countGap = Math.Abs(dMinusCount);
                    //Branchの最後のデータを取得
                    var copyData = item2Items.LastOrDefault().CopyDataByCount(countGap);

                    // Example: data1's branch holds 5 items and data2's holds a, b, c. The gap is
                    // 2, and what CopyDataByCount(2) builds from c is appended after c.
                    item2Items = item2Items.Concat(copyData).ToList();

                    returnList.AddRange(item2Items, paths2[i]);
                    continue;
                }

                // item1 < item2
                var data2Count = item1Items.Count;
                // An empty data1 branch yields an empty branch, still under data2's path.
                if (data2Count == 0)
                {
                    returnList.AddRange(new List<T2>(), paths2[i]);
                    continue;
                }
                else
                {
                    // Otherwise data2's longer branch goes through TryGetIntervalData with start
                    // 0, end at data1's item count and step 1.
                    var tryData = item2Items.TryGetIntervalData(0, data2Count, 1);
                    returnList.AddRange(tryData, paths2[i]);
                    continue;
                }
            }

            return returnList;
        }

        /// <summary>
        /// C#のリストに変える
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="tree"></param>
        /// <returns></returns>
        public static List<List<T>> TreeToList<T>(this DataTree<T> tree)
        {
            // The result has one list per branch, in the order of tree.Paths.
            var lists = new List<List<T>>(tree.BranchCount);

            foreach (var path in tree.Paths)
            {
                var list = tree.Branch(path);
                lists.Add(list);
            }

            return lists;
        }

        /// <summary>
        /// ツリーに変換
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list"></param>
        /// <returns></returns>
        public static DataTree<T> ListToTree<T>(this IEnumerable<IEnumerable<T>> list)
        {
            var tree = new DataTree<T>();
            int i = 0;
            foreach (var data in list)
            {
                // Each inner sequence goes to a one-index path equal to its position, so three
                // sequences land on {0}, {1} and {2}.
                tree.AddRange(list.ElementAt(i), new Grasshopper.Kernel.Data.GH_Path(i));
                i++;
            }

            return tree;
        }

        /// <summary>
        /// C#のリストに変える
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list"></param>
        /// <returns></returns>
        public static List<T> ListToList<T>(this IEnumerable<IEnumerable<T>> list)
        {
            // The inner sequences are flattened into one list in their order, and the nesting is
            // lost.
            var newList = new List<T>();
            foreach(var l in list) { newList.AddRange(l);}
            return newList;
        }

    }
}
