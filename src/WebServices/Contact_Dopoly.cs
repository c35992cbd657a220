/*
 * Holds one contact's name parts, postal address, phone, fax, email, title and organization as
 * plain strings. Each value sits in a private field behind a get/set property that stores and
 * returns it unchanged, with no validation or conversion.
 */
namespace WebServices {
/// <summary>
/// Summary description for Contact_Dopoly.
/// </summary>
public class Contact_Dopoly {

	/// <summary>
	/// Backing fields for the properties below; any field not yet assigned reads as null.
	/// </summary>
	private string firstname, lastname, street, city, zip, country, phone, email, title, middlename, organization,
		state, fax;

	/// <summary>
	/// Sets nothing, so a new instance has all fields null until its properties are assigned.
	/// </summary>
	public Contact_Dopoly() {
	}

	//
	// Zugriff auf die Eigenschaften
	//

	public string Firstname {
		get {
			return firstname;
		}

		set {
			firstname = value;
		}

	}


	public string Lastname {
		get {
			return lastname;
		}
		set {
			lastname = value;
		}

	}

	public string Street {
		get {
			return street;
		}
		set {
			street = value;
		}
	}


	public string City {
		get {
			return city;
		}
		set {
			city = value;
		}
	}

	public string Zip {
		get {
			return zip;
		}
		set {
			zip = value;
		}
	}

	public string Country {
		get {
			return country;
		}

		set {
			country = value;
		}
	}


	public string Phone {
		get {
			return phone;
		}

		set {
			phone = value;
		}
	}


	public string Email {
		get {
			return email;
		}

		set {
			email = value;
		}
	}


	public string Title {
		get {
			return title;
		}

		set {
			title = value;
		}
	}


	public string Middlename {
		get {
			return middlename;
		}

		set {
			middlename = value;
		}
	}


	public string Organization {
		get {
			return organization;
		}

		set {
			organization = value;
		}
	}


	public string State {
		get {
			return state;
		}

		set {
			state = value;
		}
	}

	public string Fax {
		get {
			return fax;
		}
		set {
			fax = value;
		}
	}

}

}
