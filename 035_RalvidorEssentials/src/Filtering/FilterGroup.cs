using System.Collections.Generic;

namespace Ralvidor.Essentials.Filtering
{
	/// <summary>
	/// Класс используется для хранения фильтров - хай, лоу, и набора нотч-фильтров с учетом коррекции
	/// </summary>
	public class FilterGroup
	{
		public IFilter HighFilter = null;
		public IFilter LowFilter = null;
		/// <summary>
		/// Набор нотч-фильтров
		/// </summary>
		public List<IFilter> NotchFilterList = null;

		/// <summary>
		/// Коррекция усиления
		/// </summary>
		public float GainCorrection = 0f;

		/// <summary>
		/// Канал инвертировать
		/// </summary>
		public bool Inverted = false;

		/// <summary>
		/// К каналу применялся любой фильтр
		/// </summary>
		public bool Affected = false;

		/// <summary>
		/// Конструктор
		/// Все фильтры устанавливаются в null
		/// </summary>
		public FilterGroup()
		{
			// ClearAll leaves NotchFilterList itself as it is; on a new instance it is still null,
			// so no notch list exists until a caller assigns one.
			ClearAll();
			GainCorrection = 0f;
			Inverted = false;
			Affected = false;
		}

		private void ClearAll()
		{
			HighFilter = null;
			LowFilter = null;
			if (NotchFilterList != null)
				for (int i = 0; i < NotchFilterList.Count; i++)
				{
					// Slots are nulled rather than removed, so the list keeps its count and
					// indices 0 and 1 keep their meaning for the history slots.
					NotchFilterList[i] = null;
				}
		}

		/// <summary>
		/// Деструктор
		/// </summary>
		public void Destroy()
		{
			ClearAll();
		}


		/// <summary>
		/// Установить данные фильтров (состояние памяти фильтров) из кэшированного набора данных
		/// </summary>
		public void SetHistoryData(FilterHistoryData hdata)
		{
			if (LowFilter != null)
			{
				LowFilter.SetHistoryData(hdata._lowhistory);
				LowFilter.SetState(FilterState.Adapted);
			}
			if (HighFilter != null)
			{
				HighFilter.SetHistoryData(hdata._highhistory);
				HighFilter.SetState(FilterState.Adapted);
			}
			if (NotchFilterList != null)
				for (int i = 0; i < NotchFilterList.Count; i++)
				{
					IFilter f = NotchFilterList[i];
					if (f != null)
					{
						// Only the first two notch filters have saved history; any filter from
						// index 2 on is still marked Adapted but keeps its current memory.
						switch (i)
						{
							case 0: f.SetHistoryData(hdata._notch1history); break;
							case 1: f.SetHistoryData(hdata._notch2history); break;
						}
						// Every non-null filter is marked Adapted even when its history field in
						// hdata was never filled.
						f.SetState(FilterState.Adapted);
					}
				}
		}

		/// <summary>
		/// Запросить данные фильтров (состояние памяти фильтров) из кэшированного набора данных
		/// </summary>
		public FilterHistoryData GetHistoryData()
		{
			FilterHistoryData res = new FilterHistoryData();
			if (HighFilter != null)
			{
				// A frustrated filter contributes no history, so the matching field of the result
				// keeps its default value.
				if (!HighFilter.IsFrustrated())
					res._highhistory = HighFilter.GetHistoryData();
			}
			if (LowFilter != null)
			{
				if (!LowFilter.IsFrustrated())
					res._lowhistory = LowFilter.GetHistoryData();
			}
			if (NotchFilterList != null)
				for (int i = 0; i < NotchFilterList.Count; i++)
				{
					IFilter f = NotchFilterList[i];
					if (f != null && !f.IsFrustrated())
						switch (i)
						{
							case 0: res._notch1history = f.GetHistoryData(); break;
							case 1: res._notch2history = f.GetHistoryData(); break;
						}
				}
			return res;
		}

		/// <summary>
		/// Установить состояние фильтра
		/// </summary>
		public void SetState(FilterState state)
		{
			// Applies the same state to every non-null filter in the group; null slots are
			// skipped.
			if (HighFilter != null)
			{
				HighFilter.SetState(state);
			}
			if (LowFilter != null)
			{
				LowFilter.SetState(state);
			}
			if (NotchFilterList != null)
				for (int i = 0; i < NotchFilterList.Count; i++)
				{
					if (NotchFilterList[i] != null) NotchFilterList[i].SetState(state);
				}
		}
	}
}
