/*
 * Static extension helpers that turn Grasshopper list data into groups, slices and index maps.
 * Random splitting draws seeded random positions with CreateRandomCount and cuts them with
 * TryGetIntervalData into consecutive runs sized by ratio shares. SplitList instead cuts the input
 * in order: ConvertSize first repeats the size list until it covers the data, and ListToTree then
 * turns the runs into a tree. TryGetIntervalData and TryGetIntervalData2 slice by start, end and
 * step, counting negative positions from the end; the first leaves the end out and the second
 * takes it in. Duplicate handling keys elements by their ToString text, GetMin and GetMax report
 * positions through FindIndex, and the MultiZip overloads walk several sequences in lockstep until
 * one runs out.
 */
using Rhino.Geometry;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Collections;
using Grasshopper;
using Lanlalor.Data;
using System.Threading.Tasks;
using System.Collections.Concurrent;

namespace Lanlalor.Tools
{
    /// <summary>
    /// The class has no fields, so each method depends only on its arguments. The random methods
    /// build a new Random from the seed on every call, so the same seed and inputs give the same
    /// draw.
    /// </summary>
    public static class LanlalorTools
    {
        #region 获取随机数

        //创建随机数列表  
        public static List<T> CreateRandomCount<T>(Interval domain, int count, int seed) where T : struct
        {
            //  结果
            var result = new Dictionary<T, T>(count);
            //  随机数生成器
            var rnd = new Random(seed);

            // The switch picks the drawing loop by T. The dictionary serves as a set, with each
            // value stored as its own key, so a repeated draw is ignored and the loop runs until
            // count distinct values are held. Both loops are do-while, so a count of 0 still
            // returns one value.
            var type = typeof(T);
            // The absolute length is used only by the Int32 branch, to check that the interval
            // holds enough whole numbers. Taking Abs keeps the check valid for an interval whose
            // start is larger than its end.
            var dDomain = System.Math.Abs(domain.Length);
            //值范围最大值
            dynamic Domainminimum;
            dynamic Domainmaximum;
            //值范围区间
            dynamic dDoubleValue;
            dynamic dIntValue;
            switch (Type.GetTypeCode(type))
            {
                // Doubles are drawn uniformly in [Min, Max). No capacity check is made, since
                // repeats are rare.
                case TypeCode.Double:
                    do
                    {
                        // Interval.Max and Interval.Min are the larger and smaller ends, so the
                        // value lies in the same range whichever way the interval runs.
                        dDoubleValue = rnd.NextDouble() * (domain.Max - domain.Min) + domain.Min;
                        if (!result.ContainsKey(dDoubleValue))
                            result.Add(dDoubleValue, dDoubleValue);
                    } while (result.Count() < count);
                    break;
                case TypeCode.Int32:
                    // Random.Next(min, max) excludes max, so the interval 2..7 yields 2 to 6,
                    // which is five values. A request for five passes the check (5 >= 5), and the
                    // loop ends once every one of them has been drawn.
                    if (dDomain >= count)
                    {
                        // Casting to int truncates fractional ends toward zero before drawing.
                        // Because the variables are dynamic, the Random.Next overload is chosen at
                        // run time.
                        Domainminimum = (int)domain.Min;
                        Domainmaximum = (int)domain.Max;
                        do
                        {
                            // When count equals the interval length, as RandomSplitList asks with
                            // (0, n) and n, the result holds every integer 0..n-1 once, in random
                            // order.
                            dIntValue = rnd.Next(Domainminimum, Domainmaximum);
                            if (!result.ContainsKey(dIntValue))
                                result.Add(dIntValue, dIntValue);
                        } while (result.Count() < count);
                    }
                    else
                    {
                        // This branch throws when the interval cannot supply count distinct
                        // integers; without it, the loop above would never end.
                        throw new Exception("范围内无法找出对应个数的值,请调试后修正数据。");
                    }
                    break;
                // Any T other than double or int is rejected, even though the struct constraint
                // lets it compile.
                default:
                    throw new Exception("未知的类型，该命令暂无法支持");
            }


            //返回数据列表
            return result.Values.ToList();
        }



        #endregion

        #region 列表及树列表数据处理
        //根据输入的数据量进行列表分割，并转树方式输出
        /// <summary>
        /// 根据列表数量进行列表分割，并以树的形式进行输出
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        public static Grasshopper.DataTree<T> SplitList<T>(this IEnumerable<T> list, IEnumerable<int> size)
        {
            //致命问题解决：使用Grasshopper默认的数据结构类型DataTree会默认过滤空白列表
            //本处使用Lists<Lists<T>代替，以搭配稍后的方法输出为Data Tree
            List<List<T>> listResult = new List<List<T>>();

            //获取当前数据列表数量
            int dataCount = list.Count();

            //基于现有列表数据进行建立数据范围
            //如果目标范畴的列表数量大于数据量，则弃用该数据范畴
            //这里主要用于数据的扩列：如目标throatSize是五列
            IEnumerable<int> range = ConvertSize(size, dataCount);

            //根据size中的数据量进行初步列表分配,这里对原数据进行转List
            List<T> listData = list.ToList();
            // The input is copied once here so that every slice below can index it directly.
            int listDataCount = listData.Count();

            //设置初始偏移量
            int lastEndindex = 0;

            //循环根据提供的数据量进行分组
            foreach (var num in range)
            {
                //起点已超出数据量的范畴弃用
                if (lastEndindex >= listDataCount) { break; }
                // Each size takes the half-open run [offset, offset + size). Example: 7 items with
                // sizes [2,3] are expanded to [2,3,2] and give runs 0-1, 2-4 and 5-6. A run that
                // reaches past the end is clamped by TryGetIntervalData. A size of 0 makes start
                // equal end, which TryGetIntervalData rejects by throwing.
                listResult.Add(listData.TryGetIntervalData<T>(lastEndindex, lastEndindex + num).ToList());
                lastEndindex += num;
            }

            return listResult.ListToTree<T>();
        }

        //扩充除数列表/当除数列表没有足够数据时
        //目的：达到足够的数预设值，在某些主要参数为二、三个数据时考虑
        private static IEnumerable<int> ConvertSize(IEnumerable<int> b, int c)
        {
            // The sizes are summed to decide whether they already cover all c items.
            int sum = b.Sum();

            //如果赋值总和大于数据量，则基于该数据范围获取数值
            if (sum >= c)
            {
                // Sizes that already add up to c or more are returned unchanged. SplitList stops
                // once its offset passes the data, and TryGetIntervalData clamps the last run.
                return b;
            }
            //反之则更改除数列表
            else
            {
                //计算数据量差值
                int DataSeamCode = c - sum;

                // An enumerator over the original sizes is kept so that they can be appended again
                // in their original order.
                IEnumerator<int> numEnumerator = b.GetEnumerator();

                List<int> listResult = new List<int>();
                listResult.AddRange(b);
                // The loop appends sizes, cycling back to the first with Reset, until the
                // shortfall is used up. Example: b=[2,3] and c=11 give a shortfall of 6; appending
                // 2, 3 and 2 brings it to -1, so the result is [2,3,2,3,2], which may total more
                // than c.
                while (DataSeamCode > 0)
                {
                    if (numEnumerator.MoveNext())
                    {
                        // Each appended size is taken off the remaining shortfall. The size list
                        // must hold a positive value, or the shortfall never reaches zero.
                        listResult.Add(numEnumerator.Current);
                        DataSeamCode -= numEnumerator.Current;
                    }
                    else { numEnumerator.Reset(); }
                }

                // The result holds the original sizes first, followed by the repeated ones.
                return listResult;
            }


        }

        //数组随机分组
        public static Grasshopper.DataTree<T> RandomSplitListold<T>(this IEnumerable<T> list, List<double> ratio, int seed, ref Grasshopper.DataTree<int> outIndexs)
        {
            //获取随机数
            var rnd = new Random(seed);
            //获取当前列表的长度
            int listLength = list.Count();
            //1.基于当前列表的数量，各自生成对应数量的索引列表,并随机排序
            List<int> indexList = CreateList(listLength);
            //2.根据权重对其进行分组
            Grasshopper.DataTree<int> indexTree = new Grasshopper.DataTree<int>();
            // Every ratio except the last takes floor(ratio[i] / sum × length) indices, and the
            // last ratio takes whatever remains. Example: 10 items with ratios [1,1,2] give 2 and
            // 2 random indices, and the last branch gets the remaining 6.
            for (int i = 0; i < ratio.Count; i++)
            {
                // The last ratio skips the random draw, because CreateRandomList has already
                // removed every index drawn for earlier groups from indexList.
                if (i != ratio.Count - 1)
                {
                    //根据比重进行数量截取
                    int groupCount = (int)((ratio[i] / ratio.Sum()) * listLength);
                    //根据索引列表和权重构造树索引
                    //进行列表的随机获取
                    var sortedGroup = CreateRandomList(rnd, groupCount, ref indexList).ToList();
                    // Each group goes to its own branch {i}, so outIndexs lists the positions of
                    // the items in branch i of the result.
                    indexTree.AddRange(sortedGroup, new Grasshopper.Kernel.Data.GH_Path(i));
                }
                else
                {
                    // The remaining indices stay in ascending order, because CreateList built them
                    // sorted and only removals have been made since.
                    indexTree.AddRange(indexList, new Grasshopper.Kernel.Data.GH_Path(ratio.Count - 1));
                }
            }

            //数据迁出
            outIndexs = indexTree;

            //结果初始化
            List<List<T>> resultList = new List<List<T>>();

            //根据索引列表得到随机列表
            foreach (var list_i in indexTree.TreeToList())
            {
                List<T> groupList = new List<T>(list_i.Count());
                foreach (var value_i in list_i)
                {


                    // Each index is a position in the input taken from indexList, so the lookup
                    // stays in range.
                    groupList.Add(list.ToList()[value_i]);

                }
                resultList.Add(groupList);

            }

            // Data groups come out in the same branch order as the index tree.
            return resultList.ListToTree<T>();
        }

        //根据列表返回随机列表
        private static List<int> CreateList(int count)
        {
            // Returns the ordered indices 0..count-1; shuffling happens later, when
            // CreateRandomList picks from this list.
            return Enumerable.Range(0, count).ToList();
        }

        //将哈希表中的值转为列表
        private static List<int> HashtableToList(Hashtable hashtable)
        {
            // Keys and values are the same number, so only values are read.
            List<int> back_List = new List<int>(hashtable.Count);

            // Keys and values are the same integers, so reading Values is enough. A Hashtable
            // enumerates in its internal bucket order, not insertion order.
            foreach (var value in hashtable.Values)
            {
                // Unboxing requires every stored value to be a boxed int; any other type throws
                // InvalidCastException.
                int value_i = (int)value;
                back_List.Add(value_i);
            }

            return back_List;
        }

        //将列表转为哈希表，重复值只保留一个
        private static Hashtable ListToHashtable(IEnumerable<int> list)
        {
            // The capacity is sized to the input; duplicates only leave part of it unused.
            var table = new Hashtable(list.Count());

            foreach (var i in list)
            {
                // Since each key equals its value, the ContainsValue check also prevents a
                // duplicate-key Add, which would throw. The first occurrence is kept.
                if (!table.ContainsValue(i)) { table.Add(i, i); }
            }

            return table;
        }

        //根据列表返回随机列表
        private static List<int> CreateRandomList(Random rnd, int count, ref List<int> originData)
        {
            // The Hashtable collects the drawn indices, and its Count drives the loop.
            var result = new Hashtable();

            //创建一个进度条
            int processingBar = 0;
            // Each pass picks a random position in originData and moves the index stored there
            // into the result. count must not exceed originData.Count: once the list is empty,
            // Next(0) returns 0 and indexing throws.
            while (result.Count < count)
            {
                //创建一个随机值
                var random_i = rnd.Next(originData.ToList().Count);

                //获取索引值必然是originData的下标，当随机出来的值已存在时，则为重复属性，应当去除并跳过
                int index_i = originData.ToList()[random_i];

                //去除重复属性
                if (!result.ContainsValue(index_i))
                {
                    //原数据抽出,该抽出包含若值不存在会跳过
                    result.Add(index_i, index_i);
                    // Removing the drawn index from the caller's list through ref makes later
                    // draws and later groups exclude it. Because originData holds distinct
                    // indices, Remove deletes exactly that one entry.
                    originData.Remove(index_i);
                }

                //加强进度条效果一次+1
                processingBar += 1;
            }

            //返回数据
            return HashtableToList(result);
        }

        /// <summary>
        /// 数据随机分割算法
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list"></param>
        /// <param name="ratio"></param>
        /// <param name="seed"></param>
        /// <param name="outIndexs"></param>
        /// <returns></returns>
        public static List<List<T>> RandomSplitList<T>(this IEnumerable<T> list, List<double> ratio, int seed, out List<List<int>> outIndexs)
        {
            //新建一个局部变量好要进行整个扩展的操作，减少GC
            var listData = list.ToList();
            // The two result lists are built in parallel, and entry k of the index list gives the
            // source positions of data group k.
            List<List<T>> reslutList = new List<List<T>>();
            List<List<int>> reslutIndexList = new List<List<int>>();

            //获取DataCount
            int dataCount = listData.Count();

            //创建随机的数量
            List<int> randomList = CreateRandomCount<int>(new Interval(0, dataCount), dataCount, seed);

            //新建偏移量
            int offsetCount = 0;

            //新建比例
            double ratioSum = ratio.Sum();
            // ratioCount and ratioIndex identify the last ratio, which takes the remainder instead
            // of a computed share.
            int ratioCount = ratio.Count();
            int ratioIndex = 0;
            //循环获取整理过的比例值
            foreach (var i in ratio)
            {
                // Every ratio except the last is handled here.
                if (ratioIndex < ratioCount - 1)
                {
                    // The share is floor(i / ratioSum × dataCount). Example: 10 items with ratios
                    // [1,1,2] give 2, 2 and then a remainder of 6. A share of 0 skips slicing,
                    // because TryGetIntervalData throws when start equals end.
                    int temCount = ratioIndex > ratioCount - 1 ? dataCount - offsetCount : (int)((i / ratioSum) * dataCount);

                    //生成列表:原索引
                    List<int> tempIndexList = temCount == 0 ? new List<int>() : randomList.TryGetIntervalData(offsetCount, offsetCount + temCount).ToList();
                    // Each group is a consecutive run of the shuffled permutation, so the groups
                    // never share an index.
                    reslutIndexList.Add(tempIndexList);

                    //生成列表
                    List<T> tempList = tempIndexList.Select(index => listData[index]).ToList();
                    reslutList.Add(tempList);

                    //均获取后自动更改偏移量
                    offsetCount += temCount;
                }
                else
                {
                    //最后一个列表是给定的最后一个余值
                    List<int> tempIndexList = offsetCount == dataCount ? new List<int>() : randomList.TryGetIntervalData(offsetCount, randomList.Count() + 1).ToList();
                    // The last group slices from the offset to Count + 1. TryGetIntervalData
                    // clamps that end to Count, so the group takes every position left. When the
                    // offsets have already reached dataCount, an empty list is used instead, which
                    // avoids a slice whose start equals its end.
                    reslutIndexList.Add(tempIndexList);

                    // Indices are turned back into items of the copied input, keeping the random
                    // order.
                    List<T> tempList = tempIndexList.Select(index => listData[index]).ToList();
                    reslutList.Add(tempList);
                }

                ratioIndex++;
            }

            //处理数据
            outIndexs = reslutIndexList;

            // With a single ratio, the whole permutation becomes one group. With no ratios, both
            // outputs are empty.
            return reslutList;
        }
        #endregion

        #region 字典方法

        //反转字典
        public static Dictionary<T2, List<T1>> ReverseKeyValues<T1, T2>(this Dictionary<T1, T2> dict)
        => dict.GroupBy(p => p.Value).ToDictionary(g => g.Key, g => g.Select(p => p.Key).ToList());
        #endregion

        #region 数据处理
        ///根据起之范围获取数据
        public static IEnumerable<T> TryGetIntervalData<T>(this IEnumerable<T> list, int startIndex, int endIndex, int step = 1)
        {
            //函数内部用的数据
            if (startIndex == endIndex) { throw new Exception("开始与结束和次获取不到值,请调试后更改数据来源"); }
            // A step of 0 is rejected, because the loops below would never advance.
            if (step == 0) { throw new Exception("步数值不能为零"); }

            // Positions follow Python-style slicing: a negative index counts from the end (for 5
            // items, -1 means index 4), and the end index is excluded.
            var listData = list.ToList();
            //测试区
            int startIndex_ABS = Math.Abs(startIndex);
            int endIndex_ABS = Math.Abs(endIndex);
            int listData_Count = listData.Count;
            // The capacity is an upper bound on the number of items a slice can take with this
            // step.
            int resultListCount = listData_Count / Math.Abs(step) + 1;
            List<T> resultList = new List<T>(resultListCount);
            // An out-of-range start is clamped to ±Count, so a negative start becomes index 0 and
            // a positive start becomes one past the last item.
            if (startIndex_ABS > listData_Count)
            {
                // Example: with 5 items, start -9 becomes -5 (index 0) and start 9 becomes 5.
                startIndex = startIndex < 0 ? -1 * listData_Count : listData_Count;
                startIndex_ABS = Math.Abs(startIndex);
            }

            // An out-of-range end is clamped to Count, or to -Count-1 when negative.
            if (endIndex_ABS > listData_Count)
            {
                // -Count-1 maps to position -1, which lets a backward slice include index 0.
                // Example: 5 items, start -1, end -10, step -1 returns indices 4, 3, 2, 1, 0.
                endIndex = endIndex < 0 ? -1 * listData_Count - 1 : listData_Count;
                endIndex_ABS = Math.Abs(endIndex);
            }

            // The branches are split first by the sign of the start, then by the direction from
            // start to end and the sign of the end. Directions that cannot yield items throw
            // instead of returning an empty list.
            try
            {
                //上一组数据分割的末尾数字就是下一组数据分割的开始数字
                if (startIndex < 0)
                {
                    // A negative start with a larger end walks forward only, except that a
                    // non-negative end with a negative step walks backward.
                    if (startIndex < endIndex)
                    {
                        // Both ends are negative, so both are converted to positions from the end.
                        // Example: 5 items, -3 to -1, step 1 gives indices 2 and 3.
                        if (endIndex < 0)
                        {
                            if (step < 0) { throw new Exception("起点为负数时，正数无法得到相关临近下角标数据"); }
                            var startPoint = listData_Count - startIndex_ABS;
                            var lastPoint = listData_Count - endIndex_ABS;
                            for (int i = startPoint; i < lastPoint; i += step)
                            {
                                resultList.Add(listData[i]);
                            }
                        }
                        else
                        {
                            // A negative start with a non-negative end: for 5 items, start -4 is
                            // index 1, and end 4 then gives indices 1, 2, 3.
                            var startPoint = listData_Count - startIndex_ABS;

                            if (step > 0)
                            {
                                if (startPoint >= endIndex_ABS) { throw new Exception("负数起点已经大于正数终点，本季数据应该为空"); }

                                for (int i = startPoint; i < endIndex; i += step)
                                {
                                    resultList.Add(listData[i]);
                                }
                            }
                            else
                            {
                                // A backward walk from the converted start down to end + 1, so the
                                // end index is excluded. Example: start -1, end 1, step -1 on 5
                                // items gives indices 4, 3, 2.
                                if (startPoint > endIndex)
                                {
                                    var end = endIndex + 1;
                                    var start = listData_Count - startIndex_ABS;
                                    var step_ABS = Math.Abs(step);
                                    for (int i = start; i >= end; i -= step_ABS)
                                    {
                                        resultList.Add(listData[i]);
                                    }
                                }
                                else { throw new Exception("负数起点小于正数终点，调转后均为正数不会得到数据"); }
                            }
                        }
                    }
                    else
                    {
                        // Here the end is more negative than the start, so only a negative step
                        // can move from start to end.
                        if (step < 0)
                        {
                            var start = listData_Count - startIndex_ABS;
                            var end = listData_Count - endIndex_ABS;
                            var step_ABS = Math.Abs(step);
                            if (startIndex_ABS > listData_Count)
                            {
                                for (int i = start; i >= end; i -= step_ABS)
                                {
                                    resultList.Add(listData[i]);
                                }
                            }
                            else
                            {
                                // Example: 5 items, start -1, end -4, step -1 walks indices 4, 3,
                                // 2 and stops above position 1.
                                for (int i = start; i > end; i -= step_ABS)
                                {
                                    resultList.Add(listData[i]);
                                }
                            }
                        }
                        else { throw new Exception("负数点小于正数点，调转后均为单向要求，无该类数据"); }
                    }
                }
                else
                {
                    //正数范围
                    if (startIndex < endIndex)
                    {
                        // The ordinary forward case, slicing start up to but not including end,
                        // which is what SplitList and RandomSplitList use.
                        if (step < 0) { throw new Exception("起点为正数时，负数无法得到相关临近下角标数据"); }
                        for (int i = startIndex; i < endIndex; i += step)
                        {

                            resultList.Add(listData[i]);
                        }
                    }
                    else
                    {
                        //起点大于终点
                        //负数范围
                        if (endIndex < 0)
                        {
                            // A non-negative start with a negative end: the end is converted to a
                            // position. Example: for 5 items, -4 becomes 1.
                            var end = listData_Count - endIndex_ABS;
                            // With a negative step the slice walks down to just above the
                            // converted end; with a positive step it walks up to just below it.
                            // Example: start 1, end -1, step 1 gives indices 1, 2, 3.
                            if (step < 0)
                            {
                                if (end >= startIndex_ABS) { throw new Exception("终点数已大于起点数，本季数据应该为空"); }
                                var step_ABS = Math.Abs(step);
                                for (int i = startIndex; i > end; i -= step_ABS)
                                {

                                    resultList.Add(listData[i]);
                                }
                            }
                            else
                            {
                                for (int i = startIndex; i < end; i += step)
                                {
                                    resultList.Add(listData[i]);
                                }
                            }
                        }
                        else
                        {

                            // Both ends are non-negative and start is greater than end, so only a
                            // negative step can produce items.
                            if (step > 0) { throw new Exception("多次尝试无法得到任何数据，列表终点大于起点数，如果非0，则终点数小于起点数，负数步数必然导出零，程序无法生成对应类型项目列表。"); }

                            // The walk runs down to end + 1. Example: start 4, end 1, step -1
                            // gives indices 4, 3, 2.
                            var end = endIndex + 1;
                            var start = startIndex;
                            var step_ABS = Math.Abs(step);
                            for (int i = start; i >= end; i -= step_ABS)
                            {

                                resultList.Add(listData[i]);
                            }
                        }
                    }
                }
            }
            catch (Exception error)
            {
                // Any failure inside, including an out-of-range index, is rethrown as a plain
                // Exception carrying only the message. Callers lose the original exception type
                // and stack trace.
                throw new Exception(error.Message);
            }



            return resultList;
        }

        ///根据起之范围获取数据
        public static IEnumerable<T> TryGetIntervalData2<T>(this IEnumerable<T> list, int startIndex, int endIndex, int step = 1)
        {
            //函数内部用的数据
            if (startIndex == endIndex) { throw new Exception("开始与结束和次获取不到值,请调试后更改数据来源"); }
            // This variant shares the checks above but includes the end index. Example: 5 items, 1
            // to 3 gives indices 1, 2, 3.
            if (step == 0) { throw new Exception("步数值不能为零"); }

            var listData = list.ToList();
            //测试区
            int startIndex_ABS = Math.Abs(startIndex);
            int endIndex_ABS = Math.Abs(endIndex);
            int listData_Count = listData.Count;
            // Capacity is bounded as in TryGetIntervalData.
            int resultListCount = listData_Count / Math.Abs(step) + 1;
            List<T> resultList = new List<T>(resultListCount);
            // Clamping starts at Count rather than past it, so a too-large positive start becomes
            // the last index, Count-1.
            if (startIndex_ABS >= listData_Count)
            {
                // Example: 5 items, start 7 becomes 4, and start -7 becomes -5, which is index 0.
                startIndex = startIndex < 0 ? -1 * listData_Count : listData_Count - 1;
                startIndex_ABS = Math.Abs(startIndex);
            }

            // A too-large positive end becomes Count-1, so the inclusive loops never index past
            // the last item.
            if (endIndex_ABS >= listData_Count)
            {
                // A too-negative end becomes -Count-1, position -1; the loops below use a strict
                // comparison in that case, so index 0 is still included.
                endIndex = endIndex < 0 ? -1 * listData_Count - 1 : listData_Count - 1;
                endIndex_ABS = Math.Abs(endIndex);
            }

            try
            {
                //上一组数据分割的末尾数字就是下一组数据分割的开始数字
                if (startIndex < 0)
                {
                    if (startIndex < endIndex)
                    {
                        if (endIndex < 0)
                        {
                            // Both ends negative with a forward step, end included. Example: 5
                            // items, -3 to -1 gives indices 2, 3, 4.
                            if (step < 0) { throw new Exception("起点为负数时，正数无法得到相关临近下角标数据"); }
                            var startPoint = listData_Count - startIndex_ABS;
                            var lastPoint = listData_Count - endIndex_ABS;
                            // Here the loop uses <= because the end is inclusive, unlike the
                            // matching loop in TryGetIntervalData.
                            for (int i = startPoint; i <= lastPoint; i += step)
                            {
                                resultList.Add(listData[i]);
                            }
                        }
                        else
                        {
                            var startPoint = listData_Count - startIndex_ABS;

                            if (step > 0)
                            {
                                if (startPoint >= endIndex_ABS) { throw new Exception("负数起点已经大于正数终点，本季数据应该为空"); }

                                // A negative start with a non-negative end, walking forward and
                                // including the end. Example: 5 items, -4 to 3 gives 1, 2, 3.
                                for (int i = startPoint; i <= endIndex; i += step)
                                {
                                    resultList.Add(listData[i]);
                                }
                            }
                            else
                            {
                                // Walking backward down to and including endIndex. Example: start
                                // -1, end 1, step -1 on 5 items gives 4, 3, 2, 1.
                                if (startPoint > endIndex)
                                {
                                    var end = endIndex;
                                    var start = listData_Count - startIndex_ABS;
                                    var step_ABS = Math.Abs(step);
                                    for (int i = start; i >= end; i -= step_ABS)
                                    {
                                        resultList.Add(listData[i]);
                                    }
                                }
                                else { throw new Exception("负数起点小于正数终点，调转后均为正数不会得到数据"); }
                            }
                        }
                    }
                    else
                    {
                        // The end is more negative than the start, so only a negative step walks
                        // from start to end.
                        if (step < 0)
                        {
                            var start = listData_Count - startIndex_ABS;
                            var end = listData_Count - endIndex_ABS;
                            var step_ABS = Math.Abs(step);
                            // A clamped end maps to position -1, so the strict > stops at index 0.
                            // Otherwise, >= includes the converted end. Example: 5 items, -1 to
                            // -3, step -1 gives 4, 3, 2.
                            if (endIndex_ABS >= listData_Count)
                            {
                                for (int i = start; i > end; i -= step_ABS)
                                {
                                    resultList.Add(listData[i]);
                                }
                            }
                            else
                            {
                                for (int i = start; i >= end; i -= step_ABS)
                                {
                                    resultList.Add(listData[i]);
                                }
                            }

                        }
                        else { throw new Exception("负数点小于正数点，调转后均为单向要求，无该类数据"); }
                    }
                }
                else
                {
                    //正数范围
                    if (startIndex < endIndex)
                    {
                        // A forward slice from a non-negative start requires a positive step.
                        if (step < 0) { throw new Exception("起点为正数时，负数无法得到相关临近下角标数据"); }
                        // The inclusive end matches the clamp to Count-1 above, so the last index
                        // read is at most Count-1.
                        for (int i = startIndex; i <= endIndex; i += step)
                        {

                            resultList.Add(listData[i]);
                        }
                    }
                    else
                    {
                        //起点大于终点
                        //负数范围
                        if (endIndex < 0)
                        {
                            // A non-negative start with a negative end, which is converted to a
                            // position.
                            var end = listData_Count - endIndex_ABS;
                            if (step < 0)
                            {
                                if (end >= startIndex_ABS) { throw new Exception("终点数已大于起点数，本季数据应该为空"); }
                                var step_ABS = Math.Abs(step);
                                // The same clamp rule as the branch above: strict when the end was
                                // clamped, inclusive otherwise. Example: 5 items, start 4, end -4,
                                // step -1 gives 4, 3, 2, 1.
                                if (endIndex_ABS >= listData_Count)
                                {
                                    for (int i = startIndex; i > end; i -= step_ABS)
                                    {
                                        resultList.Add(listData[i]);
                                    }
                                }
                                else
                                {
                                    for (int i = startIndex; i >= end; i -= step_ABS)
                                    {
                                        resultList.Add(listData[i]);
                                    }
                                }
                            }
                            else
                            {
                                // Example: start 1, end -2, step 1 on 5 items walks 1, 2, 3,
                                // including the converted end.
                                for (int i = startIndex; i <= end; i += step)
                                {
                                    resultList.Add(listData[i]);
                                }
                            }
                        }
                        else
                        {
                            // Start is greater than a non-negative end, so only a negative step
                            // can produce items.
                            if (step > 0) { throw new Exception("多次尝试无法得到任何数据，列表终点大于起点数，如果非0，则终点数小于起点数，负数步数必然导出零，程序无法生成对应类型项目列表。"); }

                            var end = endIndex + 1;
                            var start = startIndex;
                            var step_ABS = Math.Abs(step);
                            // end - 1 cancels the +1 above, so the walk includes endIndex.
                            // Example: start 4, end 1, step -1 gives 4, 3, 2, 1.
                            for (int i = start; i >= end - 1; i -= step_ABS)
                            {

                                resultList.Add(listData[i]);
                            }
                        }
                    }
                }
            }
            catch (Exception error)
            {
                // Failures are rewrapped with their message only, as in TryGetIntervalData.
                throw new Exception(error.Message);
            }



            return resultList;
        }

        ///获取数据重复数据清单,返回无重复的数据结果列表自定义数字列表索引
        public static IEnumerable<T> DeleteDup<T>(this IEnumerable<T> nums, ref List<int> indexs)
        {
            // Elements are keyed by ToString text, so two elements with the same text count as
            // duplicates even when they are different objects. Each key maps to the position where
            // it first appeared.
            var result = new Dictionary<string, int>();
            var n = 0;
            var re = string.Empty;

            foreach (T num in nums)
            {
                // A null element makes ToString throw NullReferenceException.
                re = num.ToString();

                if (!result.ContainsKey(re))
                {
                    // n counts every element in both branches, so it always equals the current
                    // position.
                    result.Add(re, n);
                    n++;
                }
                else
                {
                    n++;
                }
            }

            // indexs receives the first-seen positions. Example: ["a","b","a","c"] gives positions
            // 0, 1, 3 and the items a, b, c. The returned sequence is lazy and calls ElementAt on
            // nums each time it is enumerated.
            indexs = result.Values.ToList();

            //根据索引获取原始数据
            var resultData = indexs.Select(i => nums.ElementAt(i));

            //返回原始数据数量清单
            return resultData;
        }

        ///获取数据重复数据清单,返回无重复的数据结果列表自定义数字列表索引
        public static IEnumerable<T> DeleteDup_Async<T>(this IEnumerable<T> nums, ref List<int> indexs)
        {
            // The parallel version also keys elements by ToString, but takes each position from
            // FindIndex, which compares with Equals.
            var nums_Count = nums.Count();
            var dict = new ConcurrentDictionary<string, int>();
            // Iterations run concurrently, so ContainsKey and TryAdd can race. TryAdd keeps only
            // the first key written, and the others are dropped.
            Parallel.For(0, nums_Count, (i, loopState) =>
            {
                var temp = nums.ElementAt(i);
                var re = temp.ToString();

                //将需要的数据赋值到列表中
                if (dict.ContainsKey(re))
                {
                    // Returning from the lambda skips this element, acting like continue.
                    return;
                }
                else
                {
                    // FindIndex scans from the start, so for an element it finds the position of
                    // the first equal item rather than i.
                    var index_i = nums.FindIndex(temp);
                    dict.TryAdd(re, index_i);
                }
            });

            //列表排序
            indexs = dict.Values.OrderBy(i => i).ToList();

            //根据索引indexs获取原始数据
            var resultData = indexs.Select(i => nums.ElementAt(i));

            //返回无重复的数据结果列表
            return resultData;
        }


        ///根据数据提取同种数据的组，及其对应的索引号码
        public static List<List<T>> DupGroup<T>(this IEnumerable<T> nums, ref List<List<int>> indexs)
        {
            // Positions are grouped by ToString text, with groups created in order of first
            // appearance.
            var result = new Dictionary<string, List<int>>();
            var countData = nums.Count();

            var n = 0;
            var re = string.Empty;

            foreach (T num in nums)
            {
                // As in DeleteDup, a null element makes ToString throw.
                re = num.ToString();

                if (!result.ContainsKey(re))
                {
                    // A new key starts its position list with the current index, and later matches
                    // append to that list.
                    result.Add(re, new List<int>() { n });
                }
                else
                {
                    result[re].Add(n);
                }

                n++;
            }

            // Each data group repeats the group's first element once per position. Example:
            // [3,5,3] gives indexs [[0,2],[1]] and the result [[3,3],[5]].
            indexs = result.Values.ToList();

            //根据索引获取原始数据
            var resultData = indexs.Select(i => nums.ElementAt(i[0]).CopyDataByCount<T>(i.Count)).ToList();

            //返回原始数据数量清单
            return resultData;
        }

        //与上一功能类似，但是用异步的方法进行计算
        public static List<List<T>> DupGroup_Async<T>(this IEnumerable<T> nums, ref List<List<int>> indexs)
        {
            //数据量
            var nums_Count = nums.Count();

            //新数据
            object LOCK = new object();
            // The parallel version groups by default equality of T, not by ToString as DupGroup
            // does, so the two can group differently.
            var dict = new ConcurrentDictionary<int, T>();

            Parallel.For(0, nums_Count, (i, loopState) =>
             {
                 var temp = nums.ElementAt(i);

                 // Every position is a distinct key, so each TryAdd succeeds and the dictionary
                 // holds the whole input.
                 dict.TryAdd(i, temp);

             });

            // Each distinct value maps to the list of positions where it occurs.
            var newDict = dict.GroupBy(i => i.Value).ToDictionary(i => i.Key, i => i.Select(t => t.Key).ToList());
            var newDict_Count = newDict.Keys.Count();

            // The bags are filled from several threads. ConcurrentBag does not promise an
            // enumeration order, so group order in the outputs does not follow the input.
            ConcurrentBag<List<T>> outNums = new ConcurrentBag<List<T>>();
            ConcurrentBag<List<int>> outIndexs = new ConcurrentBag<List<int>>();
            Parallel.For(0, newDict_Count, (i) =>
             {
                 var index = i;

                 // The lock makes each group's two Adds happen together, and it serializes the
                 // ElementAt and lookup on newDict.
                 lock (LOCK)
                 {
                     //按序号获取字典中的数据
                     T value = newDict.ElementAt(index).Key;
                     //获取列表索引
                     List<int> indexList = newDict[value];

                     outNums.Add(value.CopyDataByCount(indexList.Count));
                     outIndexs.Add(indexList);
                 }

             });

            //索引返回
            indexs = outIndexs.ToList();
            // Each data list repeats its value once per position, as in DupGroup.
            return outNums.ToList();
        }

        ///找出最小值以及其位置
        public static T GetMin<T>(this IEnumerable<T> nums, ref int index)
            where T : IComparable<T>
        {
            //注意，这里T设定为IComparable已经标记其可以比较大小
            var result = nums.Min();
            // Min compares through IComparable<T>, and FindIndex then returns the first position
            // that Equals the minimum. On an empty value-type sequence, Min throws
            // InvalidOperationException.
            index = FindIndex(nums, result);
            return result;
        }

        ///找出最大值以及其位置
        public static T GetMax<T>(this IEnumerable<T> nums, ref int index)
            where T : IComparable<T>
        {
            //注意，这里T设定为IComparable已经标记其可以比较大小
            //result为最大值
            var result = nums.Max();
            // As in GetMin, when the maximum occurs several times, index is its first position.
            index = FindIndex(nums, result);
            return result;
        }

        ///数组排序,返回原始数据信息是排序前根据再列表中的位置关系
        public static IEnumerable<T> SortArray<T>(this IEnumerable<T> nums, ref List<int> indexs)
        where T : IComparable<T>
        {
            //设定输出列表的size
            var dataSize = nums.Count();
            // Both outputs are sized to the input count: one holds the sorted values and one the
            // matching original positions.
            var result = new List<int>(dataSize);
            var resultData = new List<T>(dataSize);

            //转为数据类型（如果原时输入数据必须输入）
            var numList = nums.ToList();
            var parameteList = new List<MyData<T>>();

            //获取对应原始数据及其对应的位置
            var index = 0;
            foreach (T num in nums)
            {
                // Each element is wrapped with its original position so that the position survives
                // the sort.
                parameteList.Add(new MyData<T>(num, index));
                index++;
            }
            //数据规范,及对比排序类操作
            parameteList = parameteList.OrderBy(i => i.mySortData).ToList();
            // OrderBy is a stable sort, so equal values keep their input order and their positions
            // stay in ascending order within a tie.
            foreach (var par in parameteList)
            {
                resultData.Add(par.mySortData);
                result.Add(par.myIndex);
            }

            //通道数据
            indexs = result;

            return resultData;
        }


        ///根据数据获取某个数据所在的位置
        public static int FindIndex<T>(this IEnumerable<T> nums, T num)
        {
            // -1 is returned when no element matches.
            var result = -1;
            var index = 0;
            foreach (T n in nums)
            {
                // Equals is called on the element, so a null element throws. It stops at the first
                // match, giving the lowest position.
                if (n.Equals(num))
                {
                    result = index;
                    break;
                }
                else
                {
                    index++;
                }
            }
            // The result is a zero-based position, or -1.
            return result;
        }

        ///查询，查询出所有重复数据的位置
        public static List<int> FindAllIndex<T>(this IEnumerable<T> nums, T num)
        {
            // object.Equals handles null on either side. Non-matching positions become -1 and are
            // filtered out. Example: [1,2,1] searched for 1 gives [0,2].
            var indexfilter = nums.Select((n, i) => object.Equals(n, num) ? i : -1);
            return indexfilter.Where(i => i != -1).ToList();
        }
        #endregion

        #region 随机数重构
        //自定义拓展方法,扩展数据,提供指定数目数据
        public static List<T> CopyDataByCount<T>(this T num, int count)
        {
            // The same value is added count times; for a reference type that is the same reference
            // each time.
            var resultList = new List<T>();

            // A count of 0 or less returns an empty list.
            for (int i = 0; i < count; i++)
            {
                resultList.Add(num);
            }

            return resultList;

        }
        #endregion

        #region 列表操作
        /// <summary>
        /// Method resolve the problem of inconsistent number of items when merging two lists element.
        /// This makes the volume of the two lists the same.
        /// </summary>
        /// <typeparam name="T1"></typeparam>
        /// <typeparam name="T2"></typeparam>
        /// <param name="nums1"></param>
        /// <param name="nums2"></param>
        /// <returns></returns>
        public static IEnumerable<object> MatchCount<T1, T2>(this IEnumerable<T1> nums1, IEnumerable<T2> nums2)
        {
            // The shorter sequence is padded with nulls to the longer one's length; when the
            // lengths are equal, nums2 is returned unpadded. Example: nums1 with 3 items and nums2
            // = [a] give [a, null, null].
            var re = new List<object>();
            //统计数据量 
            var nums1_Count = nums1.Count();
            var nums2_Count = nums2.Count();
            //数据量对比，较大的按最大数目输出
            if (nums1_Count > nums2_Count)
            {
                // nums1 is longer, so nums2 is copied and padded.
                re = nums2.Select(x => (object)x).ToList();
                for (int i = nums2_Count; i < nums1_Count; i++)
                {
                    re.Add(null);
                }
            }
            else if (nums1_Count < nums2_Count)
            {
                // nums2 is longer, so nums1 is copied and padded.
                re = nums1.Select(x => (object)x).ToList();
                for (int i = nums1_Count; i < nums2_Count; i++)
                {
                    re.Add(null);
                }
            }
            else
            {
                // Equal lengths need no padding, so nums2 is returned as boxed objects.
                re = nums2.Select(x => (object)x).ToList();
            }

            return re;
        }


        /// <summary>
        /// 转秩方法
        /// </summary>
        /// <param name="nums"></param>
        /// <param name="func"></param>
        /// <param name="matchCount"></param>
        /// <returns></returns>
        public static IEnumerable<IEnumerable<object>> MultiZip(this IEnumerable<IEnumerable<object>> nums, Func<IEnumerable<object>, IEnumerable<object>> func, bool matchCount = true)
        {
            // With matchCount on, every list is padded with nulls to the longest length; with it
            // off, the zip stops at the shortest list.
            IEnumerable<IEnumerable<object>> nested;
            if (matchCount)
            {
                //以数据量最多的列表为基准，补齐其余列表
                var indexs = nums.Select(obj => obj.Count()).ToList();
                // Only the first longest list is used as the reference. An empty nums makes Max
                // throw.
                var indexMax = indexs.FindAllIndex(indexs.Max());
                // The longest list is passed as nums1 to MatchCount, so every other list comes
                // back padded to its length. The longest list itself, being equal in length, comes
                // back unchanged.
                var valueTemp = nums.ToList()[indexMax[0]];
                // ToList runs the padding now rather than on each enumeration.
                nested = nums.Select(obj => valueTemp.MatchCount(obj)).ToList();
            }
            else
            {
                nested = nums;
            }

            // One enumerator is taken per list so that all of them can be advanced together.
            List<IEnumerator<object>> enumeratorsNested = new List<IEnumerator<object>>();
            foreach (var obj in nested)
            {
                enumeratorsNested.Add(obj.GetEnumerator());
            }
            // result is a lazy view that reads each enumerator's Current at the moment it is
            // enumerated. func should copy it if it keeps it, since the next MoveNext changes what
            // it yields.
            var result = enumeratorsNested.Select(i => i.Current);

            //所有列表均能取得下一个值时才输出
            while (enumeratorsNested.Select(obj => obj.MoveNext()).ToList().FindAllIndex(false).Count() == 0)
            {
                // The loop condition advances every enumerator, because ToList forces each
                // MoveNext. It yields only while none of them has ended, so the output is as long
                // as the shortest list.
                yield return func(result);
            }
        }

        /// <summary>
        /// Used by the typed MultiZip overloads to advance their enumerators together.
        /// </summary>
        private static bool AllEnumeratorsHaveMoreValues(params System.Collections.IEnumerator[] enumerators)
        {
            // All stops at the first enumerator that returns false, so later enumerators are not
            // advanced on the final check. The zip ends there, so nothing reads them afterward.
            return enumerators.All(e => e.MoveNext());
        }
        #endregion

        #region 拓展Linq的Zip方法，变成有且仅有的多列拼接方法，泛型结构
        /// <summary>
        /// Zips three sequences into one item per position until any sequence ends, like
        /// Enumerable.Zip extended to three inputs. The sequences are read lazily, as the result is
        /// enumerated.
        /// </summary>
        public static IEnumerable<TResult> MultiZip<T1, T2, T3, TResult>(this IEnumerable<T1> collectionOne,
             IEnumerable<T2> collectionTwo, IEnumerable<T3> collectionThree, Func<T1, T2, T3, TResult> func)
        {
            // The nested using blocks dispose every enumerator when enumeration finishes or is
            // abandoned.
            using (var iTOne = collectionOne.GetEnumerator())
            {
                using (var iTTwo = collectionTwo.GetEnumerator())
                {
                    using (var iTThree = collectionThree.GetEnumerator())
                    {
                        // Example: sequences of lengths 4, 2 and 3 produce 2 results.
                        while (AllEnumeratorsHaveMoreValues(iTOne, iTTwo, iTThree))
                        {
                            yield return func(iTOne.Current, iTTwo.Current, iTThree.Current);
                        }
                    }
                }
            }
        }
        #endregion

        #region 重载方法，实现更多类数据的拼接，并返回对应对象
        /// <summary>
        /// The four-sequence form follows the same rule: one result per position, stopping at the
        /// shortest input.
        /// </summary>
        public static IEnumerable<TResult> MultiZip<T1, T2, T3, T4, TResult>(this IEnumerable<T1> collectionOne,
            IEnumerable<T2> collectionTwo, IEnumerable<T3> collectionThree, IEnumerable<T4> collectionFour, Func<T1, T2, T3, T4, TResult> func)
        {
            using (var iTOne = collectionOne.GetEnumerator())
            {
                using (var iTTwo = collectionTwo.GetEnumerator())
                {
                    using (var iTThree = collectionThree.GetEnumerator())
                    {
                        using (var iTFour = collectionFour.GetEnumerator())
                        {
                            while (AllEnumeratorsHaveMoreValues(iTOne, iTTwo, iTThree, iTFour))
                            {
                                yield return func(iTOne.Current, iTTwo.Current, iTThree.Current, iTFour.Current);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The five-sequence form follows the same rule, and each enumerator is disposed when the
        /// result enumeration ends.
        /// </summary>
        public static IEnumerable<TResult> MultiZip<T1, T2, T3, T4, T5, TResult>(this IEnumerable<T1> collectionOne,
            IEnumerable<T2> collectionTwo, IEnumerable<T3> collectionThree, IEnumerable<T4> collectionFour, IEnumerable<T5> collectionFive, Func<T1, T2, T3, T4, T5, TResult> func)
        {
            using (var iTOne = collectionOne.GetEnumerator())
            {
                using (var iTTwo = collectionTwo.GetEnumerator())
                {
                    using (var iTThree = collectionThree.GetEnumerator())
                    {
                        using (var iTFour = collectionFour.GetEnumerator())
                        {
                            using (var iTFive = collectionFive.GetEnumerator())
                            {
                                while (AllEnumeratorsHaveMoreValues(iTOne, iTTwo, iTThree, iTFour, iTFive))
                                {
                                    yield return func(iTOne.Current, iTTwo.Current, iTThree.Current, iTFour.Current, iTFive.Current);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The six-sequence form follows the same rule; the results are produced lazily as they are
        /// enumerated.
        /// </summary>
        public static IEnumerable<TResult> MultiZip<T1, T2, T3, T4, T5, T6, TResult>(this IEnumerable<T1> collectionOne,
            IEnumerable<T2> collectionTwo, IEnumerable<T3> collectionThree, IEnumerable<T4> collectionFour, IEnumerable<T5> collectionFive, IEnumerable<T6> collectionSix, Func<T1, T2, T3, T4, T5, T6, TResult> func)
        {
            using (var iTOne = collectionOne.GetEnumerator())
            {
                using (var iTTwo = collectionTwo.GetEnumerator())
                {
                    using (var iTThree = collectionThree.GetEnumerator())
                    {
                        using (var iTFour = collectionFour.GetEnumerator())
                        {
                            using (var iTFive = collectionFive.GetEnumerator())
                            {
                                using (var iTSix = collectionSix.GetEnumerator())
                                {
                                    while (AllEnumeratorsHaveMoreValues(iTOne, iTTwo, iTThree, iTFour, iTFive, iTSix))
                                    {
                                        yield return func(iTOne.Current, iTTwo.Current, iTThree.Current, iTFour.Current, iTFive.Current, iTSix.Current);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The seven-sequence form follows the same rule and is the largest arity offered.
        /// </summary>
        public static IEnumerable<TResult> MultiZip<T1, T2, T3, T4, T5, T6, T7, TResult>(this IEnumerable<T1> collectionOne,
            IEnumerable<T2> collectionTwo, IEnumerable<T3> collectionThree, IEnumerable<T4> collectionFour, IEnumerable<T5> collectionFive, IEnumerable<T6> collectionSix, IEnumerable<T7> collectionSeven, Func<T1, T2, T3, T4, T5, T6, T7, TResult> func)
        {
            using (var iTOne = collectionOne.GetEnumerator())
            {
                using (var iTTwo = collectionTwo.GetEnumerator())
                {
                    using (var iTThree = collectionThree.GetEnumerator())
                    {
                        using (var iTFour = collectionFour.GetEnumerator())
                        {
                            using (var iTFive = collectionFive.GetEnumerator())
                            {
                                using (var iTSix = collectionSix.GetEnumerator())
                                {
                                    using (var iTSeven = collectionSeven.GetEnumerator())
                                    {
                                        while (AllEnumeratorsHaveMoreValues(iTOne, iTTwo, iTThree, iTFour, iTFive, iTSix, iTSeven))
                                        {
                                            yield return func(iTOne.Current, iTTwo.Current, iTThree.Current, iTFour.Current, iTFive.Current, iTSix.Current, iTSeven.Current);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion
    }
}
