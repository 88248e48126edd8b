/*
 * Extension methods on GH_Structure that make a second structure match a first one's branch count
 * and per-branch item counts, plus copying, renumbering, counting and list conversion helpers.
 * MatchPath trims or pads the branch list, while MatchPath2 only pads. MatchDataTree and
 * MatchDataTree2 call them respectively, then fix each branch's length by padding from its last
 * item. MatchDataTree also passes long branches through TryGetIntervalData, while MatchDataTree2
 * keeps them and any surplus branches. In every matcher the first structure is only read for its
 * counts, and an empty input makes the second structure come back as given.
 */
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using Lanlalor.Tools;

namespace Lanlalor.Data
{
    public static class Lanlalor_GH_Structure
    {
        public static GH_Structure<T2> MatchPath<T1, T2>(this GH_Structure<T1> data1, GH_Structure<T2> data2) where T1:IGH_Goo where T2:IGH_Goo
        {
            if (data1.IsEmpty || data2.IsEmpty) { return data2; }

            var paths1 = data1.Paths;
            var paths2 = data2.Paths;

            var count1 = paths1.Count;
            var count2 = paths2.Count;

            var itemPathItem = new GH_Structure<T2>();

            //Count同じなら終了
            if (count1 == count2) { return data2; }

            //count1のほうが小さい場合
            if (count1 < count2)
            {
                // Branches and Paths share an index, so branch i is appended under paths2[i], and
                // only the first count1 branches are kept.
                var item2 = data2.Branches;
                for (int i = 0; i < count1; i++)
                {
                    var path = paths2[i];
                    var list = item2[i];
                    itemPathItem.AppendRange(list, path);
                }
                return itemPathItem;
            }

            // num > num2 のとき

            // 不足分
            var gap = count1 - count2;

            // Padding starts after data2's last path. A last path of {1;4} and a gap of 3 give
            // {1;5}, {1;6} and {1;7}, each filled with the last branch's items.
            GH_Path ghPath = data2.Paths[count2 - 1];
            var length = ghPath.Indices.Length;

            var itemPath = data2.Branches;

            //最後のBranchのデータで不足分を埋める
            List<T2> apList = new List<T2>();
            if (itemPath[count2-1].Count != 0){ apList = itemPath[count2 - 1]; }
            

            for (int j = 0; j < gap; j++)
            {
                itemPathItem.AppendRange(apList, ghPath.Increment(length - 1, j + 1));
            }

            // MergeStructure adds data2's branches; the structure keeps its branches sorted by path,
            // so the padding paths, raised past data2's last path, come after them.
            itemPathItem.MergeStructure(data2);


            return itemPathItem;
        }

        /// <summary>
        /// This is the padding-only form of MatchPath. When data1 has no more branches than data2,
        /// data2 is returned whole, so surplus branches are never dropped; otherwise the missing
        /// branches are added after data2's last path just as MatchPath does.
        /// </summary>
        public static GH_Structure<T2> MatchPath2<T1, T2>(this GH_Structure<T1> data1, GH_Structure<T2> data2) where T1 : IGH_Goo where T2 : IGH_Goo
        {
            if (data1.IsEmpty || data2.IsEmpty) { return data2; }

            var paths1 = data1.Paths;
            var paths2 = data2.Paths;

            var count1 = paths1.Count;
            var count2 = paths2.Count;

            var itemPathItem = new GH_Structure<T2>();

            //data2のほうが小さくなければreturn
            if (count1 <= count2) { return data2; }

            // count1 > count2 のとき

            // 不足分
            var gap = count1 - count2;

            GH_Path ghPath = data2.Paths[count2 - 1];
            var length = ghPath.Indices.Length;

            var itemPath = data2.Branches;

            //最後のBranchのデータで不足分を埋める
            List<T2> apList = new List<T2>();
            if (itemPath[count2 - 1].Count != 0) { apList = itemPath[count2 - 1];}

            for (int j = 0; j < gap; j++)
            {
                itemPathItem.AppendRange(apList, ghPath.Increment(length - 1, j + 1));
            }

            // With data1 at 5 branches and data2 at {0}, {1}, {2}, the result holds {0} to {2}
            // from data2 plus {3} and {4} padded from {2}.
            itemPathItem.MergeStructure(data2);


            return itemPathItem;
        }

        /// <summary>
        /// Per-branch matching after MatchPath: branches are paired by index over data1's branch
        /// count. Each data2 branch is kept, padded from its last item up to data1's item count, or
        /// given to TryGetIntervalData with that count as the end, and every result keeps data2's
        /// path.
        /// </summary>
        public static GH_Structure<T2> MatchDataTree<T1, T2>(this GH_Structure<T1> data1, GH_Structure<T2> data2) where T1 : IGH_Goo where T2 : IGH_Goo
        {
            //pathを合わせる
            data2 = data1.MatchPath(data2);

            //どちらか空だったら返す
            if (data1.IsEmpty || data2.IsEmpty) { return data2; }

            //入力データを調べる
            var paths1 = data1.Paths;
            var paths2 = data2.Paths;

            var count = paths1.Count;

            var item1 = data1.Branches;
            var item2 = data2.Branches;

            var returnList = new GH_Structure<T2>();

            //Pathのカウント分のぐるぐるするよ
            for (int i = 0; i < count; i++)
            {
                List<T1> item1Items = item1[i];
                List<T2> item2Items = item2[i];

                // dMinusCount is data1's item count minus data2's. 4 against 6 gives -2 and takes
                // the last branch of the loop, while 6 against 4 gives a padding of 2.
                var dMinusCount = item1Items.Count - item2Items.Count;
                
                //data1,data2がcount数が同じならそのままreturnListに足してく
                if (dMinusCount == 0)
                {
                    returnList.AppendRange(item2Items, paths2[i]);
                    continue;
                }

                // item1 > item2
                if (dMinusCount > 0)
                {
                    var countGap = Math.Abs(dMinusCount);
                    //Branchの最後のデータを取得
                    var copyData = item2Items.LastOrDefault().CopyDataByCount(countGap);

                    // The padded branch is a new list, so the tree passed in keeps its branch.
                    item2Items = item2Items.Concat(copyData).ToList();

                    returnList.AppendRange(item2Items, paths2[i]);
                    continue;
                }

                // item1 < item2
                var data2Count = item1Items.Count;
                // An empty data1 branch gives an empty result branch, which still keeps data2's
                // path. Otherwise TryGetIntervalData is asked for data2's items with start 0, end
                // at data1's item count and step 1.
                if (data2Count == 0)
                {
                    returnList.AppendRange(new List<T2>(), paths2[i]);
                    continue;
                }
                else
                {
                    var tryData = item2Items.TryGetIntervalData(0, data2Count, 1);
                    returnList.AppendRange(tryData, paths2[i]);
                }
            }

            return returnList;
        }

        /// <summary>
        /// This is the keep-and-pad form of MatchDataTree. Because it calls MatchPath2, data2 keeps
        /// branches beyond data1's count. Within the shared branches, long data2 branches stay
        /// whole while short ones are padded from their last item.
        /// </summary>
        public static GH_Structure<T2> MatchDataTree2<T1, T2>(this GH_Structure<T1> data1, GH_Structure<T2> data2) where T1 : IGH_Goo where T2 : IGH_Goo
        {
            //pathを合わせる
            data2 = data1.MatchPath2(data2);

            //どちらか空だったら返す
            if (data1.IsEmpty || data2.IsEmpty) { return data2; }

            //入力データを調べる
            var paths1 = data1.Paths;
            var paths2 = data2.Paths;
            
            var count = paths1.Count;

            var item1 = data1.Branches;
            var item2 = data2.Branches;

            var returnList = new GH_Structure<T2>();

            //Pathのカウント分のぐるぐるするよ
            for (int i = 0; i < count; i++)
            {
                List<T1> item1Items = item1[i];
                List<T2> item2Items = item2[i];

                var dMinusCount = item1Items.Count - item2Items.Count;

                // item1 ≦ item2
                if (dMinusCount <= 0)
                {
                    // A data2 branch at least as long as data1's goes in unchanged, so 5 items
                    // against data1's 3 keep all 5.
                    returnList.AppendRange(item2Items, paths2[i]);
                    continue;
                }

                // item1 > item2
                if (dMinusCount > 0)
                {
                    var countGap = Math.Abs(dMinusCount);
                    //Branchの最後のデータを取得
                    var copyData = item2Items.LastOrDefault().CopyDataByCount(countGap);

                    item2Items = item2Items.Concat(copyData).ToList();

                    returnList.AppendRange(item2Items, paths2[i]);
                    continue;
                }
            }

            // Surplus branches only exist when data2 started with more branches than data1, since
            // MatchPath2 never trims. Each branch that TryGetIntervalData returns from data2's
            // branch list, starting at index paths1.Count, is appended under paths2 counting up
            // from that same index; with 2 and 4 branches, the first one goes under paths2[2].
            if (paths1.Count < paths2.Count)
            {
                var newBranch = data2.Branches.TryGetIntervalData(paths1.Count, paths2.Count + 1, 1);

                int num = paths1.Count;

                foreach (var item in newBranch)
                {
                    returnList.AppendRange(item, paths2[num]);
                    num++;
                }
            }

            return returnList;
        }
    

        /// <summary>
        /// ツリーを複製する
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="trees"></param>
        /// <returns></returns>
        public static GH_Structure<T> DeepCopy<T>(this GH_Structure<T> trees) where T : IGH_Goo
        {
            //Tree型
            var trees2 = new GH_Structure<T>();

            // A new structure is built by appending each branch under the path at the same index,
            // so branch order and paths match the input.
            var treeBranches = trees.Branches;
            var treePaths = trees.Paths;
            for (int j = 0; j < treeBranches.Count; j++)
            {
                trees2.AppendRange(treeBranches[j], treePaths[j]);
            }

            return trees2;
        }

        /// <summary>
        /// C#のリストに変える
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="tree"></param>
        /// <returns></returns>
        public static List<List<T>> GH_StructureToList<T>(this GH_Structure<T> tree) where T : IGH_Goo
        {
            // Paths only drives the count here; branch i is taken by index, so the lists come out
            // in the structure's stored order.
            var branches = tree.Branches;
            var lists = new List<List<T>>(branches.Count);

            int i = 0;
            foreach (var path in tree.Paths)
            {
                var list = branches[i];
                lists.Add(list);
                i++;
            }

            return lists;
        }

        /// <summary>
        /// ツリーに変換
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list"></param>
        /// <returns></returns>
        public static GH_Structure<T> ListToGH_Structure<T>(this IEnumerable<IEnumerable<T>> list) where T : IGH_Goo
        {
            var tree = new GH_Structure<T>();
            int i = 0;
            foreach (var data in list)
            {
                // The i-th inner sequence becomes branch {i}, so two sequences give paths {0} and
                // {1}.
                tree.AppendRange(list.ElementAt(i), new GH_Path(i));
                i++;
            }

            return tree;
        }

        /// <summary>
        /// ツリーのPathを振り直す
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="trees"></param>
        /// <returns></returns>
        public static GH_Structure<T> RenumberPaths<T>(this GH_Structure<T> trees) where T : IGH_Goo
        {
            var returnTrees = new GH_Structure<T>();

            var treeBranches = trees.Branches;
            for (var i = 0; i < treeBranches.Count; i++)
            {
                var branch = treeBranches[i];
                returnTrees.AppendRange(branch, new GH_Path(i));
            }

            return returnTrees;
        }

        /// <summary>
        /// ツリー内のデータ数を確認する。
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="trees"></param>
        /// <param name="deleteNull"></param>
        /// <returns></returns>
        public static int TreeAllData<T>(this GH_Structure<T> trees, bool deleteNull) where T : IGH_Goo
        {
            var branches = trees.Branches;
            var num = 0;

            for (int i = 0; i < branches.Count; i++)
            {
                var branch = branches[i];
                var branchCount = branch.Count;

                for (int j = 0; j < branchCount; j++)
                {
                    var item = branch[j];

                    // With deleteNull set, items equal to default(T) are skipped, which for
                    // reference-type goo means null entries; otherwise every slot is counted. A
                    // branch holding goo, null, goo counts 2 with deleteNull and 3 without.
                    if (deleteNull)
                    {
                        if (Object.Equals(item, default(T)))
                        {
                            continue;
                        }
                    }

                    num++;
                }
            }

            return num;
        }
    }
}
