/*
 * Tests WorkingValues on its own with no game running: the copy constructor, the random weather
 * step and an XML round trip.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using MidaRo.RedBall;
using Xunit;

namespace MidaRo.Tests
{
	public class WorkingValuesTests
	{
		[Fact]
		public void CopyHasItsOwnProductionList()
		{
			WorkingValues wv = new WorkingValues();
			wv.ProductionList.AddItem(new Squadron(10, 100, "Food", Player.SideColor.YELLOW, 1));
			WorkingValues copy = new WorkingValues(wv);
			// A squadron added to the copy must not appear in the original's list.
			copy.ProductionList.AddItem(new Squadron(5, 100, "Fuel", Player.SideColor.YELLOW, 1));
			Assert.Equal(1, wv.ProductionList.GetCount());
			Assert.Equal(2, copy.ProductionList.GetCount());
		}

		[Fact]
		public void WeatherKeptAtHundredChangedAtZero()
		{
			// A fixed seed makes the 20 draws per weather the same on every run. At 100, Next(100)
			// is always below the percent; at 0 it never is, and every step lands on a different
			// weather.
			Random rnd = new Random(7);
			foreach (WorkingValues.Weather w in Enum.GetValues(typeof(WorkingValues.Weather)))
			{
				for (int i = 0; i < 20; i++)
				{
					Assert.Equal(w, WorkingValues.AdjustWeatherByProbability(rnd, w, 100));
					Assert.NotEqual(w, WorkingValues.AdjustWeatherByProbability(rnd, w, 0));
				}
			}
		}

		[Fact]
		public void RoundTripsThroughXml()
		{
			WorkingValues wv = new WorkingValues();
			// A non-default phase, round, weather and truck count show that each of these fields
			// survives Serialize and Deserialize.
			wv.TurnPhaseValue = WorkingValues.TurnPhase.ORDERS_S;
			wv.CurrentRound = 4;
			wv.WeatherValue = WorkingValues.Weather.STORM;
			wv.TrucksAvail = 37;
			XmlSerializer ser = new XmlSerializer(typeof(WorkingValues));
			StringWriter sw = new StringWriter();
			ser.Serialize(sw, wv);
			WorkingValues back = (WorkingValues)ser.Deserialize(new StringReader(sw.ToString()));
			Assert.Equal(WorkingValues.TurnPhase.ORDERS_S, back.TurnPhaseValue);
			Assert.Equal(4, back.CurrentRound);
			Assert.Equal(WorkingValues.Weather.STORM, back.WeatherValue);
			Assert.Equal(37, back.TrucksAvail);
		}
	}
}
