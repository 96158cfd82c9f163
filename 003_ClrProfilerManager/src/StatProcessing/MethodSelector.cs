/*
 * Picks which profiled methods to include by working over the time quantums of a
 * DynamicMethodStat. The call-count pass discounts methods in each quantum that are unprotectable
 * or already excluded, then excludes entries from its sorted list until the quantum's density
 * drops below the limit. The first-call pass does the same on first-called methods and also
 * collects every protectable one as a candidate. Candidates that were never excluded are then
 * selected and kept. The helpers share state through _curQuantumData, _curParam and
 * _curMethodList, and each pass resets these per quantum.
 */
using ClrProfilerManager.Data;
using System;
using System.Collections.Generic;

namespace ClrProfilerManager.StatProcessing {
	internal class MethodSelector {
		private DynamicMethodStat _dynamicMethodStat;
		private List<MethodData> _allMethodList;
		private List<MethodData> _incMethodList;
		private List<MethodData> _excMethodList;
		private List<MethodData> _curMethodList;
		private QuantumData _curQuantumData;
		private int _curParam;

		public MethodSelector(DynamicMethodStat dynamicMethodStat) {
			_dynamicMethodStat = dynamicMethodStat;
			_allMethodList = new List<MethodData>();
			_incMethodList = new List<MethodData>();
			_excMethodList = new List<MethodData>();
			_curMethodList = null;
			_curQuantumData = null;
			_curParam = 0;
		}

		/// <summary>
		/// The order matters because only the first-call pass fills the candidate list, so forming
		/// the included list earlier would yield nothing. The lists are never cleared, so repeated
		/// calls add to earlier results.
		/// </summary>
		public int SelectMethods(int callCountParam, int firstCallParam) {
			SelectMethodsByCallCount(callCountParam);
			SelectMethodsByFirstCallCount(firstCallParam);
			FormIncludedMethodList();
			return _incMethodList.Count;
		}

		private void FormIncludedMethodList() {
			foreach (MethodData methodData in _allMethodList) {
				if (!_excMethodList.Contains(methodData) && methodData.IsProtectable) {
					methodData.Select();
					_incMethodList.Add(methodData);
				}
			}
		}

		private void SelectMethodsByCallCount(int callCountParam) {
			QuantumData[] quantumDatas = _dynamicMethodStat.Quantums;

			foreach (QuantumData quantumData in quantumDatas) {
				_curQuantumData = quantumData;
				_curParam = quantumData.CallDensity;
				_curMethodList = _curQuantumData.GetMethodList();
				FormNewList();

				if (_curParam >= callCountParam) {
					ExcludeMethodsByCallCount(callCountParam);
				}
			}
		}

		/// <summary>
		/// Drops unprotectable and already excluded methods and subtracts their weight from the
		/// density; for example, density 10 with one excluded method of weight 3 leaves 7 to
		/// compare with the limit.
		/// </summary>
		private void FormNewList() {
			List<MethodData> tempList = new List<MethodData>();

			foreach (MethodData method in _curMethodList) {
				if (!method.IsProtectable || _excMethodList.Contains(method)) {
					_curParam -= method.Weight;
				}
				else {
					tempList.Add(method);
				}
			}

			_curMethodList = tempList;
		}

		/// <summary>
		/// Removes methods from the end of the sorted list. With a limit of 5, density 9 and last
		/// weights 3 then 2, the density goes to 6 and then 4, so two methods are excluded.
		/// </summary>
		private void ExcludeMethodsByCallCount(int callCountParam) {
			_curMethodList.Sort();
			int i = _curMethodList.Count -1;
			MethodData curMethod = null;

			while (_curParam >= callCountParam && i >= 0) {
				curMethod = _curMethodList[i];
				_excMethodList.Add(curMethod);
				_curParam -= curMethod.Weight;
				i--;
			}
		}

		private void SelectMethodsByFirstCallCount(int firstCallParam) {
			QuantumData[] quantumDatas = _dynamicMethodStat.Quantums;
			
			foreach (QuantumData quantumData in quantumDatas) {
				_curQuantumData = quantumData;
				_curParam = quantumData.FirstCallDensity;
				_curMethodList = _curQuantumData.GetFirstCalledMethodList();
				FormMethodList();
				FormNewList();

				if (_curParam >= firstCallParam) {
					ExcludeMethodsByFirstCallCount(firstCallParam);
				}
			}
		}

		private void FormMethodList() {
			foreach (MethodData method in _curMethodList) {
				if (method.IsProtectable) {
					_allMethodList.Add(method);
				}
			}
		}

		private void ExcludeMethodsByFirstCallCount(int firstCallParam) {
			CalculateAllWeights();
			_curMethodList.Sort();
			int i = 0;
			MethodData curMethod = null;

			while (_curParam >= firstCallParam && i < _curMethodList.Count) {
				curMethod = _curMethodList[i];
				_excMethodList.Add(curMethod);
				
				firstCallParam--;
				i++;
			}
		}

		/// <summary>
		/// Needs StatData on every method in the list, since each weight is looked up by its stat
		/// index.
		/// </summary>
		private void CalculateAllWeights() {
			foreach (MethodData method in _curMethodList) {
				method.Weight = _dynamicMethodStat.GetMethodWeight(method.StatData.Index);
			}
		}

		private void Sort(List<MethodData> list) {
			list.Sort();
		}

		/// <summary>
		/// Sorts the included list in place by ascending ModuleID on each read.
		/// </summary>
		internal List<MethodData> InclusionMethodList {
			get {
				SortByModule();
				return _incMethodList;
			}
		}

		private void SortByModule() {
			_incMethodList.Sort(new Comparison<MethodData>(ComparisonByModule));
		}

		private static int ComparisonByModule(MethodData x, MethodData y) {
			return x.ModuleID.CompareTo(y.ModuleID);
		}
	}
}
