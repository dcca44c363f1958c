using System.Collections.Generic;
using System;

/// <summary>
/// IComparer 메서드의 대리자
/// </summary>
/// <typeparam name="T">데이터 형식</typeparam>
public class Ferr_LambdaComparer<T> : IComparer<T>
{
    /// <summary>
    /// Lets a delegate stand in wherever an IComparer&lt;T&gt; is required, such as List.Sort.
    /// </summary>
    private readonly Func<T, T, int> func;

    /// <summary>
    /// 생성자
    /// </summary>
    /// <param name="comparerFunc">비교 함수</param>
    public Ferr_LambdaComparer(Func<T, T, int> comparerFunc)
    {
        func = comparerFunc;
    }
	//------------------------------------------------------------------------------------------//
	
    /// <summary>
    /// 두 개체를 비교하고 한 개체가 다른 개체보다 작은지, 같은지 또는 큰지를 나타내는 정수를 반환
    /// </summary>
    /// <param name="x">비교할 첫 번째 개체</param>
    /// <param name="y">비교할 두 번째 개체</param>
    /// <returns>첫 번째 개체가 두 번째 개체보다 작으면 0보다 작은 값, 두 개체가 같으면 0, 첫 번째 개체가 두 번째 개체보다 크면 0보다 큰 값</returns>
    public int Compare(T x, T y)
    {
        // The delegate must be consistent and follow the IComparer sign rule. A null delegate
        // fails here, not in the constructor.
        return func(x, y);
    }
	//------------------------------------------------------------------------------------------//
}
