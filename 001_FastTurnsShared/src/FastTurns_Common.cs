using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text.Json.Serialization;

namespace FastTurns.Shared
{
	/// <summary>
	/// Modifies the values used as inputs for the FastTurn calculator.
	/// </summary>
	public struct FastTurnInputs
	{
		/// <summary>
		/// The percent used for stock units. The rest is discounted from volume in inventory mix calculations.
		/// </summary>
		public decimal DemandScore_StockUnitFactor { get; set; }
		/// <summary>
		/// Units basis used for the quantity of volume in demand score calculations.
		/// If volume is under this quantity then it is blended with the wider area mixes.
		/// </summary>
		public int DemandScore_QuantityBasis { get; set; }
		/// <summary>
		/// The maximum percent the dealer sales will be applied to the dealer segment in calculations for demandScore  
		/// </summary>
		public decimal DemandScore_DealerSalesMaxContribution { get; set; }
		/// <summary>
		/// The percent applied to the market sales mix. The rest is given to the region sales mix.
		/// </summary>
		public decimal DemandScore_MarketSalesMaxContributionToMSAlternative { get; set; }
		/// <summary>
		/// Quantity basis used for the supply adjustment, multiplied by the number of active fastTurns.
		/// </summary>
		public int OverstockSupplyAdjustment_SupplyAdjustmentQuantityBasis { get; set; }
		/// <summary>
		/// The maximum market factor used to weight the market and region mixes for the overstock percent.
		/// </summary>
		public decimal OverstockSupplyAdjustment_MaxMarketFactorForOverstockPercent { get; set; }
		/// <summary>
		/// A multiplier used for tweaking the supply adjustment.
		/// </summary>
		public decimal OverstockSupplyAdjustment_ScalingFactor { get; set; }
		/// <summary>
		/// Region Quantity basis used for tweak volume in supply adjustment.
		/// </summary>
		public int OverstockSupplyAdjustment_RegionSalesQuantityBasis { get; set; }
		/// <summary>
		/// Quantity basis used for turn rate adjustment. 
		/// If dealer volume is under this quantity, dealer volume is blended with market and region volume.
		/// If market volume is under this quantity, market volume is blended with region volume.
		/// </summary>
		public int TurnRateAdjustment_QuantityBasisTurnRate { get; set; }
		/// <summary>
		/// The maximum factor that the dealer turn rate can be influenced by.
		/// </summary>
		public decimal TurnRateAdjustment_MaxDealerFactor { get; set; }
		/// <summary>
		/// The minimum factor Region Turn Rate could be influenced by.
		/// </summary>
		public decimal TurnRateAdjustment_MinRegionFactor { get; set; }
		/// <summary>
		/// A multiplier used for tweaking the turn rate adjustment.
		/// </summary>
		public decimal TurnRateAdjustment_ScalingFactor { get; set; }

		/// <summary>
		/// Region sales quantity basis below which the turn rate adjustment is scaled down.
		/// </summary>
		public int TurnRateAdjustment_RegionSalesQuantityBasis { get; set; }

		/// <summary>
		/// Optimization to only loook at region numbers if they are really needed
		/// </summary>
		public bool IgnoreRegionNumbers;

		public FastTurnInputs()
		{
			// Every factor defaults to zero, and region numbers are used unless
			// IgnoreRegionNumbers is set later.
			IgnoreRegionNumbers = false;
			DemandScore_DealerSalesMaxContribution = 0;
			DemandScore_MarketSalesMaxContributionToMSAlternative = 0;
			DemandScore_StockUnitFactor = 0;
			DemandScore_QuantityBasis = 0;
			OverstockSupplyAdjustment_SupplyAdjustmentQuantityBasis = 0;
			OverstockSupplyAdjustment_MaxMarketFactorForOverstockPercent = 0;
			OverstockSupplyAdjustment_ScalingFactor = 0;
			OverstockSupplyAdjustment_RegionSalesQuantityBasis = 0;
			TurnRateAdjustment_QuantityBasisTurnRate = 0;
			TurnRateAdjustment_MaxDealerFactor = 0;
			TurnRateAdjustment_MinRegionFactor = 0;
			TurnRateAdjustment_ScalingFactor = 0;
			TurnRateAdjustment_RegionSalesQuantityBasis = 0;
		}

		/// <summary>
		/// Builds the inputs from the current settings for the data level and category of the fastTurn.
		/// </summary>
		public FastTurnInputs(IFastTurnBase fastTurn)
		{
			// This constructor never enables the region-skipping path; callers must set
			// IgnoreRegionNumbers afterwards.
			IgnoreRegionNumbers = false;
			var settings = FastTurnInputSettings.Values;
			// Summary rows choose scaling by Category. Totals rows always use Body, and detail
			// rows use SubCategory, falling back to Body when it is null.
			string GetCategory(IFastTurnBase fastTurn)
			{
				if (fastTurn.DataFormatLevel == FastTurnFormats.Summary) return fastTurn.Category;
				if (fastTurn.DataFormatLevel == FastTurnFormats.Totals) return FastTurnCategories.Body;
				return fastTurn.SubCategory ?? FastTurnCategories.Body;
			}
			DemandScore_DealerSalesMaxContribution = settings.DemandScore_DealerSalesMaxContribution;
			DemandScore_MarketSalesMaxContributionToMSAlternative = settings.DemandScore_MarketSalesMaxContributionToMSAlternative;
			DemandScore_StockUnitFactor = settings.DemandScore_StockUnitFactor;
			OverstockSupplyAdjustment_SupplyAdjustmentQuantityBasis = settings.SupplyAdjustment_QuantityBasis;
			OverstockSupplyAdjustment_MaxMarketFactorForOverstockPercent = settings.SupplyAdjustment_MaxMarketFactorForOverstockPercent;
			TurnRateAdjustment_QuantityBasisTurnRate = settings.TurnRateAdjustment_QuantityBasisTurnRate;
			TurnRateAdjustment_MaxDealerFactor = settings.TurnRateAdjustment_MaxDealerFactor;
			TurnRateAdjustment_MinRegionFactor = settings.TurnRateAdjustment_MinRegionFactor;
			if (fastTurn.DataFormatLevel == FastTurnFormats.Summary)
			{
				DemandScore_QuantityBasis = settings.DemandScore_QuantityBasis_Summary;
				OverstockSupplyAdjustment_RegionSalesQuantityBasis = settings.SupplyAdjustment_RegionSalesQuantityBasis_Summary;
				TurnRateAdjustment_RegionSalesQuantityBasis = settings.TurnRateAdjustment_RegionSalesQuantityBasis_Summary;
			}
			else
			{
				DemandScore_QuantityBasis = settings.DemandScore_QuantityBasis_Detail;
				OverstockSupplyAdjustment_RegionSalesQuantityBasis = settings.SupplyAdjustment_RegionSalesQuantityBasis_Detail;
				TurnRateAdjustment_RegionSalesQuantityBasis = settings.TurnRateAdjustment_RegionSalesQuantityBasis_Detail;
				// Paint detail rows override the detail demand basis that was just assigned.
				if (fastTurn.SubCategory == FastTurnCategories.Paint) DemandScore_QuantityBasis = settings.DemandScore_QuantityBasis_Paint;
			}
			var category = GetCategory(fastTurn);
			// Scaling factors depend on the category resolved above, not on the data level.
			switch (category)
			{
				case FastTurnCategories.Body:
					OverstockSupplyAdjustment_ScalingFactor = settings.SupplyAdjustment_ScalingFactor_Body;
					TurnRateAdjustment_ScalingFactor = settings.TurnRateAdjustment_ScalingFactor_Body;
					break;
				case FastTurnCategories.Powertrain:
				case FastTurnCategories.Entity:
					OverstockSupplyAdjustment_ScalingFactor = settings.SupplyAdjustment_ScalingFactor_Powertrain;
					TurnRateAdjustment_ScalingFactor = settings.TurnRateAdjustment_ScalingFactor_Powertrain;
					break;
				case FastTurnCategories.Paint:
					OverstockSupplyAdjustment_ScalingFactor = settings.SupplyAdjustment_ScalingFactor_Paint;
					TurnRateAdjustment_ScalingFactor = settings.TurnRateAdjustment_ScalingFactor_Paint;
					break;
				case FastTurnCategories.Pep:
				case FastTurnCategories.BodyPep:
					OverstockSupplyAdjustment_ScalingFactor = settings.SupplyAdjustment_ScalingFactor_Pep;
					TurnRateAdjustment_ScalingFactor = settings.TurnRateAdjustment_ScalingFactor_Pep;
					break;
				case FastTurnCategories.Trim:
					OverstockSupplyAdjustment_ScalingFactor = settings.SupplyAdjustment_ScalingFactor_Trim;
					TurnRateAdjustment_ScalingFactor = settings.TurnRateAdjustment_ScalingFactor_Trim;
					break;
				default:
					// Options, and any category not listed, throw here, so such items need inputs
					// from another path.
					throw new Exception($"Silly Developer! No inputs are defined for this category: {category}");

			}

		}

		/// <summary>
		/// For test usage
		/// </summary>
		/// <param name="optionSettings"></param>
		public FastTurnInputs(FastTurnInputSettings.OptionSettings optionSettings)
		{
			// Every value is copied as given, with no data-level or category selection.
			IgnoreRegionNumbers = false;

			DemandScore_DealerSalesMaxContribution = optionSettings.DemandScore_DealerSalesMaxContribution;
			DemandScore_MarketSalesMaxContributionToMSAlternative = optionSettings.DemandScore_MarketSalesMaxContributionToMSAlternative;
			DemandScore_StockUnitFactor = optionSettings.DemandScore_StockUnitFactor;
			DemandScore_QuantityBasis = optionSettings.DemandScore_QuantityBasis;
			OverstockSupplyAdjustment_SupplyAdjustmentQuantityBasis = optionSettings.SupplyAdjustment_QuantityBasis;
			OverstockSupplyAdjustment_MaxMarketFactorForOverstockPercent = optionSettings.SupplyAdjustment_MaxMarketFactorForOverstockPercent;
			OverstockSupplyAdjustment_ScalingFactor = optionSettings.SupplyAdjustment_ScalingFactor;
			OverstockSupplyAdjustment_RegionSalesQuantityBasis = optionSettings.SupplyAdjustment_RegionSalesQuantityBasis;
			TurnRateAdjustment_QuantityBasisTurnRate = optionSettings.TurnRateAdjustment_TurnRateQuantityBasis;
			TurnRateAdjustment_MaxDealerFactor = optionSettings.TurnRateAdjustment_MaxDealerFactor;
			TurnRateAdjustment_MinRegionFactor = optionSettings.TurnRateAdjustment_MinRegionFactor;
			TurnRateAdjustment_ScalingFactor = optionSettings.TurnRateAdjustment_ScalingFactor;
			TurnRateAdjustment_RegionSalesQuantityBasis = optionSettings.TurnRateAdjustment_RegionSalesQuantityBasis;
		}
	}

	public static class FastTurnCategories
	{
		public const string Body = "Body";
		public const string Pep = "Pep";
		public const string Paint = "Paint";
		public const string Powertrain = "Powertrain";
		public const string BodyPep = "BodyPep";
		public const string Entity = "Entity";
		public const string Options = "Options";
		public const string Trim = "Trim";

		/// <summary>
		/// Paint, Trim, Options and BodyPep are not part of this set.
		/// </summary>
		public static readonly string[] MainCategories = new[] { Body, Pep, Powertrain, Entity };
	}

	public static class FastTurnPeriods
	{
		public const string Previous = "Previous";
		public const string Current = "Current";
		public const string Combined = "Combined";

		public static readonly string[] AllPeriods = new[] { Previous, Current, Combined };
	}

	public abstract class FastTurnCalculator<TFastTurn> : IEqualityComparer<IFastTurnCalculation>, IFastTurnCalculation
		where TFastTurn : class, IFastTurnBase
	{
		/// <summary>
		/// Used to easily distinguish against other calculators
		/// </summary>
		public string Id { get; } = Guid.NewGuid().ToString().Substring(0, 4);
		public string FamilySegment { get; protected set; } = string.Empty;
		public int FamilySegmentIndex { get; protected set; }
		public FastTurnInputs Inputs { get; set; }
		protected TFastTurn[] OriginalFastTurns { get; set; } = new TFastTurn[] { };
		public TFastTurn[] ActiveFastTurns { get; protected set; } = new TFastTurn[] { };


		/// <summary>
		/// Faster Weighted Averages so we can reuse
		/// </summary>
		public WeightedAverages WeightedAverages { get; set; }

		public int SumOfDealerInventoryTotal { get; protected set; }
		public int SumOfDealerInventorySock { get; protected set; }
		public virtual int SumOfProposed { get; protected set; }
		public decimal SumOfDealerSalesTotal { get; protected set; }
		public decimal SumOfVinDealerSalesTotal { get; protected set; }
		public decimal SumOfMarketSalesTotal { get; protected set; }
		public decimal SumOfMarketInventoryTotal { get; protected set; }
		public decimal SumOfRegionSalesTotal { get; protected set; }
		public decimal SumOfRegionInventoryTotal { get; protected set; }
		public decimal SumOfTargetMix { get; protected set; }


		//Do all the work in one fell swoop
		public abstract void UpdateTotalsAndCalculate();

		/// <summary>
		/// This is a hands off approach so equipment and entity can do their own thing when necessary.
		/// </summary>
		public virtual void PerformCalculations()
		{
			//Turn rate calculations require weighted averages
			IFastTurnBase[] fastTurns = ActiveFastTurns;
			// The weighted averages must be rebuilt from the current active set before any
			// Calculate call, because CalculatePercentAvgTurnRate compares each item's days-on-lot
			// against them.
			WeightedAverages = new WeightedAverages(fastTurns);
			foreach (TFastTurn ft in ActiveFastTurns)
			{
				Calculate(ft);

			}
			//Normalize the Target mixes
			NormalizeTargetMixes();
			// Variance has to come after NormalizeTargetMixes because normalizing rewrites
			// TargetMix. A variance taken inside Calculate would compare against the
			// pre-normalized value.
			foreach (TFastTurn ft in ActiveFastTurns)
			{
				//We need to recalculate this because of normalize method
				ft.Variance = CalculateVariance(ft);
			}
			OnCalculationCompleted();
		}

		protected virtual void Calculate(TFastTurn ft)
		{

			// Each sales mix is the item's share of the group total. The adjustment is added to
			// the numerator only, so the sales mixes of a group need not sum to exactly 1. A zero
			// total gives a mix of 0 rather than a division error.
			ft.DealerSalesMix = (SumOfDealerSalesTotal == 0) ? 0 : (ft.DealerSalesTotal + ft.DealerSalesAdjustment) / SumOfDealerSalesTotal;

			ft.MarketAreaInventoryMix = (SumOfMarketInventoryTotal == 0) ? 0 : ft.MarketAreaInventoryTotal / SumOfMarketInventoryTotal;
			ft.MarketAreaSalesMix = (SumOfMarketSalesTotal == 0) ? 0 : (ft.MarketAreaSalesTotal + ft.MarketAreaSalesAdjustment) / SumOfMarketSalesTotal;

			ft.RegionInventoryMix = (SumOfRegionInventoryTotal == 0) ? 0 : ft.RegionInventoryTotal / SumOfRegionInventoryTotal;

			ft.RegionSalesMix = (SumOfRegionSalesTotal == 0) ? 0 : (ft.RegionSalesTotal + ft.RegionSalesAdjustment) / SumOfRegionSalesTotal;


			ft.DealerInventoryMix = CalculateDealerInventoryMix(ft);

			//These are not run when there is no dealer volume
			if (!ft.HasAttribute(FastTurnAttributeKeys.ExcludeFromSpecialCalculations))
			{
				ft.AverageTurnPercent = CalculatePercentAvgTurnRate(ft, WeightedAverages);
				ft.OverstockPercentage = OverstockPercentage(ft);
				ft.DemandScore = CalculateDemandScore(ft);
				//For the Daily Ordering Report we overwrite target mix so no need for TurnRate or Supply adjustments
				if (ft.HasAttribute(FastTurnAttributeKeys.Foreground, FastTurnAttributeKeys.Combined_Cur))
				{
					ft.TargetMix = Math.Max(0, ft.DemandScore);
				}
				else
				{
					ft.SupplyAdjustment = CalculateSupplyAdjustment(ft);
					ft.TurnRateAdjustment = CalculateTurnRateAdjustment(ft);
					// A negative result is clamped to 0 so that no item takes share away from the
					// others when the targets are normalized.
					ft.TargetMix = Math.Max(0, ft.DemandScore + ft.TurnRateAdjustment + ft.SupplyAdjustment);
				}

			}
		}

		//Do Any work required in derived calculators
		protected virtual void OnCalculationCompleted(){}

		/// <summary>
		/// Initalizes the fastTurn with the information needed to calculate determine the planfiles. 
		/// Derived calculators can choose how to do this.
		/// </summary>
		/// <param name="fastTurns">The fastTurns array used for calacluating of FF</param>
		public void Initalize(TFastTurn[] fastTurns)
		{
			// An empty array is rejected. The first item is then used as the representative for
			// the segment key and for the inputs.
			if (!fastTurns.Any())
				throw new ArgumentException("Must have at least one FastTurn", nameof(fastTurns));

			OriginalFastTurns = fastTurns;
			ActiveFastTurns = fastTurns;

			var fastTurn = fastTurns.First();
			// The key combines family segment and subcategory, and equality and hashing use it.
			FamilySegment = fastTurn.FamilySegment + "+" + fastTurn.SubCategory;
			FamilySegmentIndex = fastTurn.FamilySegmentTotalIndex;

			foreach (TFastTurn fft in fastTurns)
			{
				// Every item points back to this calculator.
				fft.Calculator = this;
			}
			// This call comes last so that a derived SetInputs sees the assigned arrays.
			SetInputs(fastTurn);
		}

		/// <summary>
		/// Derived calculators can choose how to set these.
		/// </summary>
		/// <param name="fastTurn">The representative fastTurn to get the inputs from</param>

		public virtual void SetInputs(TFastTurn fastTurn)
		{
			Inputs = FastTurnInputSettings.GetCalculatorInputs(fastTurn);
		}

		/// <summary>
		/// The %	is calculated using the dealer model stockings  for the vehicle 
		/// with the proposed inventories added back into available stocks.  
		/// This is done in fasturns to avoid the data model messing with sumofdealerinventoryTotal.
		/// It will be recalculated when recording sales.
		/// </summary>
		/// <param name="ft"></param>
		/// <returns></returns>
		public decimal CalculateDealerInventoryMix(TFastTurn ft, int? sumOfDealerInventoryTotal = null, int? dealerInventoryTotal = null)
		{
			sumOfDealerInventoryTotal ??= SumOfDealerInventoryTotal;
			dealerInventoryTotal ??= ft.DealerInventoryTotal;
			decimal denominator, numerator = 0;

			if (sumOfDealerInventoryTotal > 0)
			{
				// Only the StockUnitFactor share of stock units counts toward inventory. For
				// example, with factor 0.6 the discount is 0.4. A total of 100 with 50 stock units
				// gives a denominator of 100 - 20 = 80, and an item with 10 units, 5 of them
				// stock, gives (10 - 2) / 80 = 0.125.
				decimal invFactorLeft = (1 - Inputs.DemandScore_StockUnitFactor);
				denominator = sumOfDealerInventoryTotal.Value - ((decimal)SumOfDealerInventorySock * invFactorLeft);
				numerator = (dealerInventoryTotal.Value - ((decimal)ft.DealerInventoryVolume * invFactorLeft)) / denominator;
			}

			return numerator;
		}

		public decimal CalculateVariance(TFastTurn ft)
		{
			return CalculateDealerInventoryMix(ft) - ft.TargetMix;
		}

		/// <summary>
		/// Used to help EXC_SPEC
		/// </summary>
		/// <returns></returns>
		public decimal CalculateVarToTarget_Internal(TFastTurn ft, int sumOfDealerInventoryTotal, int dealerInventoryTotal)
		{
			// This uses the same formula as CalculateDealerInventoryMix, but the caller supplies
			// the totals and the target mix is subtracted at the end.
			decimal denominator, numerator = 0;

			if (sumOfDealerInventoryTotal > 0)
			{
				decimal invFactorLeft = (1 - Inputs.DemandScore_StockUnitFactor);
				denominator = sumOfDealerInventoryTotal - ((decimal)SumOfDealerInventorySock * invFactorLeft);
				numerator = (dealerInventoryTotal - ((decimal)ft.DealerInventoryVolume * invFactorLeft)) / denominator;
			}

			return numerator - ft.TargetMix;
		}

		//Desc | The Percent of each group of cars (ex three- and five-door hatchbacks) at the national level where target mix and inv mix differ by at least 20%.
		public decimal OverstockPercentage(TFastTurn ft)
		{
			int minItemsForUsage = ActiveFastTurns.Length;

			if (ft.SubCategory == FastTurnCategories.Options) minItemsForUsage = 1;

			// The sales basis scales with the number of active items. Options items are measured
			// against a single basis.
			decimal overstockSupplyAdjustment_SupplyAdjustmentQuantityBasis = minItemsForUsage * Inputs.OverstockSupplyAdjustment_SupplyAdjustmentQuantityBasis;

			decimal regionPlus;
			decimal marketMinus;


			if (Inputs.IgnoreRegionNumbers)
			{
				regionPlus = 1;
				marketMinus = 0;
			}
			else
			{
				// regionPlus is the weight given to the market mix and marketMinus the weight
				// given to the region mix. For example, with 3 items and a basis of 100, market
				// sales of 150 give min(150 / 300, max factor) = 0.5 when the max factor is 0.5 or
				// more.
				regionPlus =
	  (decimal)Math.Min(
						  SumOfMarketSalesTotal / overstockSupplyAdjustment_SupplyAdjustmentQuantityBasis,
						  Inputs.OverstockSupplyAdjustment_MaxMarketFactorForOverstockPercent);

				marketMinus = 1 - regionPlus;

			}

			decimal assignedValue;
			// Each term is inventory share over sales share minus one. Inventory mix 0.3 against
			// sales mix 0.2 gives 0.5, meaning 50% overstocked. With no sales share the term is 0.
			var marketMix = ft.MarketAreaSalesMix > 0
							  ? ((ft.MarketAreaInventoryMix / ft.MarketAreaSalesMix) - 1)
							  : 0.0m;

			var regionMix = ft.RegionSalesMix > 0
								 ? ((ft.RegionInventoryMix / ft.RegionSalesMix) - 1)
								 : 0.0m;

			var ovs = ((regionPlus * marketMix) + (marketMinus * regionMix));

			// The result is always kept within -0.2 to 0.2, so the 0.5 in the example above
			// becomes 0.2.
			if (ovs < -0.2m)
				assignedValue = -0.2m;
			else if (ovs > 0.2m)
				assignedValue = 0.2m;
			else
				assignedValue = ovs;

			return assignedValue;

		}

		// Demand Score
		public decimal CalculateDemandScore(TFastTurn ft)
		{
			// Once dealer sales exceed the basis, only the dealer and market sales mixes
			// contribute, and region figures are not used.
			if (SumOfDealerSalesTotal > Inputs.DemandScore_QuantityBasis)
			{
				return ((Inputs.DemandScore_DealerSalesMaxContribution * ft.DealerSalesMix) +
						((1 - Inputs.DemandScore_DealerSalesMaxContribution) * ft.MarketAreaSalesMix));
			}

			var sem2 = 0.0m;
			if (SumOfMarketSalesTotal > Inputs.DemandScore_QuantityBasis)
			{
				if (Inputs.IgnoreRegionNumbers)
				{
					sem2 = ft.MarketAreaSalesMix;
				}
				else
				{
					sem2 = (Inputs.DemandScore_MarketSalesMaxContributionToMSAlternative * ft.MarketAreaSalesMix) +
						   ((1 - Inputs.DemandScore_MarketSalesMaxContributionToMSAlternative) * ft.RegionSalesMix);
				}
			}
			else
			{
				if (Inputs.IgnoreRegionNumbers)
				{
					// This branch runs only when market sales are at or under the basis, so
					// marketFactor is at most 1. For example, 40 sales against a basis of 100 give
					// 0.4 × sales mix + 0.6 × inventory mix.
					decimal marketFactor = (SumOfMarketSalesTotal / Inputs.DemandScore_QuantityBasis);
					sem2 = (marketFactor * ft.MarketAreaSalesMix) + ((1 - marketFactor) * ft.MarketAreaInventoryMix);
				}
				else
				{
					if (SumOfRegionSalesTotal > Inputs.DemandScore_QuantityBasis)
					{
						// The market weight shrinks in proportion to market sales below the basis.
						// With a contribution of 0.7 and 40 sales out of 100, the market gets 0.28
						// and the region sales mix gets 0.72.
						decimal MSInvMixFactor = Inputs.DemandScore_MarketSalesMaxContributionToMSAlternative *
												 SumOfMarketSalesTotal / Inputs.DemandScore_QuantityBasis;
						sem2 = (MSInvMixFactor * ft.MarketAreaSalesMix) + ((1 - MSInvMixFactor) * ft.RegionSalesMix);

					}
					else
					{
						//if sumOfRegionSalesTotal < quantityBasis then sem1 = region area sales mix is weighted with region area inventory mix
						var marketAreaWeightingInventoryMix = 0.0m;
						// When market inventory is also thin, the market and region inventory
						// mixes are blended by the same proportional rule.
						if (SumOfMarketInventoryTotal >= Inputs.DemandScore_QuantityBasis)
						{
							marketAreaWeightingInventoryMix = ft.MarketAreaInventoryMix;
						}
						else
						{
							decimal marketFactor =
								SumOfMarketInventoryTotal / Inputs.DemandScore_QuantityBasis;
							marketAreaWeightingInventoryMix = (marketFactor * ft.MarketAreaInventoryMix) +
															  ((1 - marketFactor) * ft.RegionInventoryMix);
						}

						//Region Mix is weighted with marketAreaWeightingInventoryMix 
						decimal regionFactor = SumOfRegionSalesTotal /
											   Inputs.DemandScore_QuantityBasis;
						var sem11 = (regionFactor * ft.RegionSalesMix) +
									((1 - regionFactor) * marketAreaWeightingInventoryMix);


						//SEM2MKTINV has been weighted with sem11
						decimal MSInvMixFactor2 = Inputs.DemandScore_MarketSalesMaxContributionToMSAlternative *
												  SumOfMarketSalesTotal / Inputs.DemandScore_QuantityBasis;
						sem2 = (MSInvMixFactor2 * ft.MarketAreaSalesMix) + ((1 - MSInvMixFactor2) * sem11);

					}
				}
			}

			//Dealer Sales Factor is calculated and weighted with SEM2MKTINV
			var dealerSalesFactor = (Inputs.DemandScore_DealerSalesMaxContribution * SumOfDealerSalesTotal /
									 Inputs.DemandScore_QuantityBasis);
			return (dealerSalesFactor * ft.DealerSalesMix) + ((1 - dealerSalesFactor) * sem2);

		}

		public decimal CalculateTurnRateAdjustment(TFastTurn ft)
		{
			// The sign is flipped so that a positive turn percent, meaning longer days-on-lot than
			// the average, lowers the target.
			var assignedValue = ft.DemandScore * ft.AverageTurnPercent * decimal.MinusOne;
			// If meets criteria, adjustment is full. Otherwise partial adjustment applies. (%Adj = Inv Mix/SumofRSLSalesTotal*Qty Basis)
			if (SumOfRegionSalesTotal < Inputs.TurnRateAdjustment_RegionSalesQuantityBasis)
			{
				// Below the region basis the adjustment is scaled by group region sales. For
				// example, 50 sales against a basis of 200 keeps a quarter of it.
				assignedValue = assignedValue * SumOfRegionSalesTotal / Inputs.TurnRateAdjustment_RegionSalesQuantityBasis;
			}

			return assignedValue * Inputs.TurnRateAdjustment_ScalingFactor;
		}

		public virtual decimal CalculatePercentAvgTurnRate(TFastTurn ft, WeightedAverages wAvg)
		{
			//When the fttEq hasn't been calculated for REST we need to shortcircuit otherwise
			//the production turn rate will be wrong.
			if (ft.RegionSalesTotal == 0)
			{
				return 0m;
			}

			//Note: MarketSalesAvgDOL, RegionSalesAvgDOL, DealerSalesAvgDOL are now all in whole days

			decimal percentDealerAvgTurn = 0m;
			decimal percentMarketAvgTurn = 0m;
			decimal percentRegionAvgTurn = 0m;
			decimal percentTemp = 0m;

			// Each percent is the item's days-on-lot over the weighted average, minus one. For
			// example, 45 days against an average of 30 gives 0.5. A zero average gives 0.
			percentRegionAvgTurn = wAvg.RegionSalesDOL > 0m
							? (((decimal)ft.RegionSalesAvgDOL) / wAvg.RegionSalesDOL - 1)
							: 0m;
			percentMarketAvgTurn = wAvg.MarketSalesDOL > 0m
							? (((decimal)ft.MarketAreaSalesAvgDOL) / wAvg.MarketSalesDOL - 1)
							: 0m;
			percentDealerAvgTurn = wAvg.DealerSalesDOL > 0m
							 ? (((decimal)ft.DealerSalesAvgDOL) / wAvg.DealerSalesDOL - 1)
							 : 0m;

			// The dealer weight grows with the item's dealer sales up to MaxDealerFactor. For
			// example, 10 sales against a basis of 40 with a max of 0.5 gives 0.25.
			var dtrContribution = Math.Min((decimal)ft.DealerSalesTotal / Inputs.TurnRateAdjustment_QuantityBasisTurnRate, Inputs.TurnRateAdjustment_MaxDealerFactor);

			decimal mtrContribution;
			decimal rtrContribution;


			if(Inputs.IgnoreRegionNumbers){
				mtrContribution = 1.0m-dtrContribution;
				rtrContribution = 0;
			}else{
				if (ft.MarketAreaSalesTotal >= Inputs.TurnRateAdjustment_QuantityBasisTurnRate)
				{
					mtrContribution = 1.0m-dtrContribution;
				}
				else
				{
					// With thin market sales the market weight is scaled down, and the remainder
					// goes to the region.
					mtrContribution = (1.0m-dtrContribution) * ((decimal)ft.MarketAreaSalesTotal / Inputs.TurnRateAdjustment_QuantityBasisTurnRate);
				}

				rtrContribution = 1-dtrContribution-mtrContribution;

				// The region keeps at least MinRegionFactor, and the market weight is reduced to
				// make room for it.
				if (rtrContribution < Inputs.TurnRateAdjustment_MinRegionFactor)
				{
					rtrContribution = Inputs.TurnRateAdjustment_MinRegionFactor;
					mtrContribution = 1-rtrContribution-dtrContribution;
				}
			}

			percentTemp = dtrContribution * percentDealerAvgTurn + (mtrContribution * percentMarketAvgTurn) + (rtrContribution * percentRegionAvgTurn);

			// Only the upper bound is capped at 0.2, and negative results are returned as they
			// are.
			if (percentTemp > 0.2m)
			{
				return 0.2m;
			}

			return percentTemp;
		}

		public decimal CalculateSupplyAdjustment(TFastTurn ft)
		{
			var tempAdjustment = ft.OverstockPercentage * ft.DemandScore * decimal.MinusOne;

			if (SumOfRegionSalesTotal < Inputs.OverstockSupplyAdjustment_RegionSalesQuantityBasis)
			{
				// Below the region basis the adjustment is scaled by group region sales, as the
				// turn rate adjustment is.
				tempAdjustment = tempAdjustment * SumOfRegionSalesTotal / Inputs.OverstockSupplyAdjustment_RegionSalesQuantityBasis;
			}

			return tempAdjustment * Inputs.OverstockSupplyAdjustment_ScalingFactor;
		}

		public virtual void NormalizeTargetMixes()
		{
			//Normalize target mix
			var sumOfTargetMix = ActiveFastTurns.Sum(x => x.TargetMix);

			// When every target is 0, the targets are left at 0 rather than divided by zero.
			if (sumOfTargetMix == 0) return;
			foreach (TFastTurn ft in ActiveFastTurns)
			{
				// After this division the targets sum to 1. Min(1) bounds any single item.
				ft.TargetMix = Math.Min(1, ft.TargetMix / sumOfTargetMix);
			}
		}

		/// <summary>
		/// Calculators compare equal when their FamilySegment strings match, and GetHashCode uses
		/// the same key so the two stay consistent.
		/// </summary>
		public bool Equals(IFastTurnCalculation x, IFastTurnCalculation y)
		{
			if (x == null || y == null)
				return false;

			if (object.Equals(x, y))
				return true;

			return x.FamilySegment == y.FamilySegment;
		}

		public int GetHashCode([DisallowNull] IFastTurnCalculation obj)
		{
			return obj.FamilySegment.GetHashCode();
		}
	}
}
