using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace System.Linq
{
    /// <summary>
    /// 提供在 .NET 3.0 中添加的与 LINQ 相关的部分 Polyfill 实现。
    /// </summary>
    [ComVisible(true)]
    public static class linq_polyfill
    {
        /// <summary>
        /// 返回序列中满足条件的第一个元素，若未找到则返回此类型的默认值(null)，此方法可以指定筛选条件
        /// </summary>
        /// <typeparam name="TSource">序列中的元素类型</typeparam>
        /// <param name="source">要迭代的序列</param>
        /// <param name="predicate">要与对应的元素进行比较的筛选条件</param>
        /// <returns>序列中满足条件的第一个元素，若未找到则返回此类型的默认值(null)，此方法可以指定筛选条件</returns>
        public static TSource FirstOrDefault<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate)
        {
            // Returns the first match, or the type's default (null for reference types) when none
            // matches or the sequence is empty.
            foreach (TSource item in source)
            {
                if (predicate(item))
                {
                    return item;
                }
            }
            return default;
        }
        /// <summary>
        /// 通过使用默认的相等比较器，确定序列是否包含指定的元素
        /// </summary>
        /// <typeparam name="TSource">序列中的值的类型</typeparam>
        /// <param name="source">要在其中查找值的序列</param>
        /// <param name="value">要定位于序列中的值</param>
        /// <returns>如果在源序列中找到该值，则为 true；否则为 false。</returns>
        public static bool Contains<TSource>(this IEnumerable<TSource> source, TSource value)
        {
            // Collections use their own Contains; otherwise each element is compared with the
            // default equality comparer, which also matches null elements.
            if (source is ICollection<TSource> collection)
            {
                return collection.Contains(value);
            }
            foreach (TSource item in source)
            {
                if (EqualityComparer<TSource>.Default.Equals(item, value))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// 用于标记扩展方法，该类不能被继承
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Method)]
    [ComVisible(true)]
    public sealed class ExtensionAttribute : Attribute
    {
    }
}
