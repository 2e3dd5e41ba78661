/*
 * Takes a promo code, posts it to the configured API and, when the reply's Status is "ok", stores
 * the code and its returned expiry as JSON in the PromoCode name/value record. OK is enabled only
 * while the box holds text, and ApplyPromo turns request failures into an error result, so the
 * click handler only picks between the success and error labels.
 */
using DynamicTemplateMaker.Logic.Database.Entities;
using DynamicTemplateMaker.Logic.Database.Repositories;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DynamicTemplateMaker.Views {
	[XamlCompilation(XamlCompilationOptions.Skip)]
	public partial class EnterPromo : ContentPage {

		private NameValueRepository repo;
		private NameValueData data;

		private LeftNavigation parent;

		public EnterPromo(LeftNavigation parent) {
			
			InitializeComponent();

			this.parent = parent;

			repo = new NameValueRepository();

			this.Title = "Promo Code";

			txtPomoCode.TextChanged += (sender, e) => {

				EnableOK();
			};

			EnableOK();
		}

		private void EnableOK() {

			// Whitespace-only text counts as non-empty here, so it enables OK and is then trimmed
			// to an empty code before sending.
			if (string.IsNullOrEmpty(txtPomoCode.Text)) {

				btnOk.IsEnabled = false;
			}
			else {

				btnOk.IsEnabled = true;
			}
		}

		private void btnOk_Clicked(object sender, EventArgs e) {

			try {

				var promo = txtPomoCode.Text.Trim();

				var result = ApplyPromo(promo);

				if (result.Status == "ok") {

					var json = JsonConvert.SerializeObject(new JsonPromoCode { Code = promo, ExpiryDate = result.ExpiryDate });

					var data = new NameValueData { FieldName = "PromoCode", FieldValue = json };

					// Copying the stored row's Id onto the new data hands Save the existing
					// PromoCode record rather than a fresh one.
					var item = repo.GetItemByFieldName("PromoCode");

					if (item != null) {

						data.Id = item.Id;
					}

					data.Save();

					lblSuccess.IsVisible = true;
					lblError.IsVisible = false;
				}
				else {

					//SHOW ERROR
					lblError.Text = result.Message;

					lblError.IsVisible = true;
					lblSuccess.IsVisible = false;
				}
			}
			catch (Exception ex) {

				var log = new LogItemRepository();

				log.Insert(ex.ToString());
			}
		}

		public JsonPromoCodeResult ApplyPromo(string promo) {

			JsonPromoCodeResult result = null;

			try {

				var url = ConfigReader.Keys["nodejs-api-base"] + "/userpromos/apply";

				HttpClient client = new HttpClient();

				client.DefaultRequestHeaders.Add("UserId", "not_needed_for_this_call");

				var json = new JObject();

				json.Add("code", promo);

				var content = new StringContent(json.ToString(), Encoding.UTF8, "application/json");

				// Both .Result calls block the caller until the request and the body read finish.
				var response = client.PostAsync(url, content).Result;

				result = JsonConvert.DeserializeObject<JsonPromoCodeResult>(response.Content.ReadAsStringAsync().Result);
			}
			catch (Exception ex) {

				result = new JsonPromoCodeResult {

					Status = "error",
					Message = "Error occured. Please try again or contact administrator"
				};

				var log = new LogItemRepository();

				log.Insert(ex.ToString());
			}

			return result;
		}
	}

	public class JsonPromoCode {

		public string Code {

			get;
			set;
		}
		public DateTime ExpiryDate {

			get;
			set;
		}
	}

	public class JsonPromoCodeResult {

		public string Status {

			get;
			set;
		}
		public DateTime ExpiryDate {

			get;
			set;
		}
		public string Message {

			get;
			set;
		}
	}
}
